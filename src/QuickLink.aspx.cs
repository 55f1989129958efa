using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

using ASP;
using BRADETO.Titan.Interop;

public class QuickLink : BRADETOPage, IRequiresSessionState
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager;
    protected Label FileName;
    protected Label Description;
    protected Label QuickLinkID;
    protected Label ExpiresOn;
    protected Label QuickLinkError;
    protected Button DownloadButton;
    protected Image Image1;
    protected Localize Localize1;
    protected HtmlForm form1;
    private bool _passwordRequired;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected global_asax ApplicationInstance
    {
        get { return (global_asax)Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Request[...] searches the query string, form, cookies and server variables, so either
        // value may come from a posted form as well as a link.
        string qlid = Request["qlid"];
        string password = Request["password"];
        bool newQuickLink = true;
        string oldQuickLink;
        string desc;

        if (String.IsNullOrEmpty(password))
        {
            password = "";
        }

        // Get the previous quicklink ID. If there isn't one then this probably the 1st time (or the session has expired).
        // If this page was opened as the result of a QuickLink then the QL ID will be in query string and it will be different.
        oldQuickLink = (string)Session["QuickLink"];

        if (String.IsNullOrEmpty(oldQuickLink))
        {
            oldQuickLink = "";
        }

        if (String.IsNullOrEmpty(qlid))
        {
            // If there isn't one then just use the existing one.
            qlid = (string)Session["QuickLink"];
        }
        else if ((qlid != oldQuickLink) && (oldQuickLink != ""))
        {
            // newQuickLink is set false only when the request carries an ID that differs from a
            // non-empty stored one. The check below treats false as a reason to log on again.
            newQuickLink = false;

        }

        // This covers the case where neither the request nor the session holds an ID.
        if (String.IsNullOrEmpty(qlid))
        {
            qlid = "";
        }

        QuickLinkError.Visible = false;
        QuickLinkID.Text = HttpUtility.HtmlEncode(qlid);

        // If this is a new QuickLink OR this is the 1st time this page has been opened OR the session needs to be refreshed
        // then create a new session, if necessary.
        if (!newQuickLink || String.IsNullOrEmpty(GetBRADETOSession()))
        {
            Session["QuickLink"] = qlid;
            QuickLinkLogon(password, true);
        }

        // Update the file name and description with the file name and description from the new quicklink.
        FileName.Text = HttpUtility.HtmlEncode((string)Session["DownloadOriginalFile"]);
        // Session values are HTML-encoded because they are rendered as label text.
        ExpiresOn.Text = HttpUtility.HtmlEncode((string)Session["ExpiresOn"]);

        // Only show the description label if there is a description
        desc = (string)Session["Description"];

        if (String.IsNullOrEmpty(desc))
        {
            Description.Visible = false;
        }
        else
        {
            Description.Text = "Description: " + HttpUtility.HtmlEncode(desc);
        }
    }

    protected void DownloadButton_Click(object sender, EventArgs e)
    {
        try
        {
            // The item and mime type are stored before the startup script runs. The frame reload
            // is a later request, so anything it reads from session is already set.
            Session["DownloadMimeType"] = "application/octet-stream";
            Session["DownloadItem"] = Session["QuickLink"];
            ScriptManager.RegisterStartupScript(this, GetType(), "download", "reloadDownloadFrame();", true);

        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    /// <summary>
    /// No prior logon is required. Page_Load logs on through QuickLinkLogon with the link's
    /// password instead.
    /// </summary>
    protected override bool RequiresLogon()
    {
        return false;
    }

    protected void btnOpenFile_Click(object sender, EventArgs e)
    {
    }
}
