/*
 * Dialog page that creates one folder beneath a parent path. The first load reads the parent from
 * the query string and stores it in session under NewFolderParent, or closes the dialog when no
 * parent is given. The OK postback reads that session value back and joins it with the trimmed
 * name the user typed. It then asks the server file system to create the folder, closing with true
 * on success and showing the server's error text otherwise.
 */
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

public class NewFolderDialog : BRADETOPage, IRequiresSessionState
{
    protected Localize InvalidName;
    protected Label InjectScript;
    protected Localize FolderNameLabel;
    protected TextBox FolderName;
    protected Button Ok;
    protected Button Cancel;
    protected Label ErrorMessage;
    protected HtmlForm form1;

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
        try
        {
            if (!IsPostBack)
            {
                string parent = Request.QueryString["parent"];

                if (string.IsNullOrEmpty(parent))
                {
                    CloseDialog(false);
                }
                else
                {
                    // Ok_Click reads the parent back from session on postback, so it must be
                    // stored here before OK can be pressed.
                    Session["NewFolderParent"] = parent;
                }
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }
    protected override bool IsDialog()
    {
        return true;
    }

    protected void Ok_Click(object sender, EventArgs e)
    {
        try
        {
            string folderName = FolderName.Text.Trim();
            // Rejects an empty or whitespace-only name, and any name holding a character from
            // Path.GetInvalidFileNameChars, which includes '/'.
            if (!string.IsNullOrEmpty(folderName) && folderName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0)
            {
                string parent = (string)Session["NewFolderParent"];
                // A separator is added only when missing: parent "/docs" with name "a" gives
                // "/docs/a", and "/" with "a" gives "/a".
                if (!parent.EndsWith("/"))
                {
                    parent += "/";
                }
                folderName = parent + folderName;

                FileSystem fileSystem = BRADETOServer.CreateFileSystem();
                ServerAPIResult apiResult = fileSystem.CreateFolder(BRADETOSession, folderName);
                // Any code other than SUCCESS becomes a server-supplied message on the page, and
                // the dialog stays open for another try.
                if (apiResult.ErrorCode == (int)ErrorCodes.SUCCESS)
                {
                    CloseDialog(true);
                }
                else
                {
                    ErrorMessage.Text = BRADETOServer.GetErrorMessage(apiResult.ErrorCode);
                }
            }
            else
            {
                ErrorMessage.Text = InvalidName.Text;
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    protected void Cancel_Click(object sender, EventArgs e)
    {
        CloseDialog(false);
    }
}
