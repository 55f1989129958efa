/*
 * Pages derive from this class. It shares one static server, built from the BRADETO_DATA
 * environment variable, across all requests and keeps the server's session id in session state. In
 * OnLoad it turns away requests that lack that id. Subclasses override RequiresLogon to skip the
 * check and IsDialog to be closed instead of redirected. QuickLinkLogon sets the same id, so quick
 * link visitors pass the check too.
 */
using System;

using BRADETO.Titan.Interop;

// The base of the site's pages: the file server, its session, the logon check and the dialog helpers.
public class BRADETOPage : System.Web.UI.Page
{
    static readonly IServer server = new Server(Environment.GetEnvironmentVariable("BRADETO_DATA"));

    public static IServer GetServer()
    {
        return server;
    }

    protected IServer BRADETOServer
    {
        get { return GetServer(); }
    }

    public string GetBRADETOSession()
    {
        return (string)Session["BRADETOSession"];
    }

    protected string BRADETOSession
    {
        get { return GetBRADETOSession(); }
        set { Session["BRADETOSession"] = value; }
    }

    protected FileSystem BRADETOFileSystem
    {
        get { return BRADETOServer.CreateFileSystem(); }
    }

    protected bool GetSessionIsQuickLink()
    {
        // Any value counts: QuickLinkLogon stores true here, and Logon.aspx removes the key.
        return Session["IsQuickLink"] != null;
    }

    protected virtual bool IsDialog()
    {
        return false;
    }

    protected virtual bool RequiresLogon()
    {
        return true;
    }

    protected override void OnLoad(EventArgs e)
    {
        // An empty id counts as logged off. A dialog closes itself instead of loading the logon
        // page in its popup, and returning skips base.OnLoad so the dialog's Load handlers don't
        // run.
        if (RequiresLogon() && string.IsNullOrEmpty(BRADETOSession))
        {
            if (IsDialog())
            {
                CloseDialog(false);
                return;
            }
            Response.Redirect("~/Logon.aspx");
        }
        base.OnLoad(e);
    }

    protected void LogException(Exception ex)
    {
        Console.Error.WriteLine(ex);
    }

    // The dialog's window closes itself; with reloadOpener it first reloads the page that opened it.
    protected void CloseDialog(bool reloadOpener)
    {
        string script = reloadOpener ? "if (window.opener) window.opener.location.reload();\n" : "";
        // A second call in one request adds nothing, because ASP.NET keeps only the first script
        // registered under a type and key.
        ClientScript.RegisterStartupScript(typeof(BRADETOPage), "close", script + "window.close();", true);
    }

    // Logs on to the quick link named by Session["QuickLink"]; returns the server's error code.
    protected int QuickLinkLogon(string password, bool redirect)
    {
        ServerAPIResult result = BRADETOServer.QuickLinkLogon((string)Session["QuickLink"], password);
        if (result.ErrorCode == (int)ErrorCodes.SUCCESS)
        {
            DataRecord link = (DataRecord)result.Result;
            BRADETOSession = (string)link["Session"];
            Session["IsQuickLink"] = true;
            Session["DownloadOriginalFile"] = link["FileName"];
            Session["ExpiresOn"] = link["ExpiresOn"];
            Session["Description"] = link["Description"];
        }
        else if (redirect)
        {
            Response.Redirect("~/QuickLinkLogon.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl));
        }
        return result.ErrorCode;
    }

    protected string ConcatenatePath(string folder, string name)
    {
        // "/" and "a.txt" give "/a.txt", and "/projects/" and "plan.txt" give
        // "/projects/plan.txt".
        return folder.TrimEnd('/') + "/" + name;
    }
}
