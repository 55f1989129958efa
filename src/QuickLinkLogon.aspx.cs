/*
 * Logon page for quick-link access that asks only for a password. On success it redirects to the
 * quick-link page, or to a ReturnUrl that passes the local-path check; on failure it shows the
 * server's error message. RequiresLogon is overridden so the page can be reached before logging
 * on.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

using BRADETO.Titan.Interop;

public partial class QuickLinkLogon : BRADETOPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The label is hidden on every request and is shown again only after a failed logon click.
        LogonErrorMessage.Visible = false;

    }
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        int err = base.QuickLinkLogon(PassWord.Text, false);
                                            
        if (err == (int)ErrorCodes.SUCCESS)
        {
            // Quick Link login succeed
            
            string defaultPage = "~/QuickLink.aspx";
            string returnUrl = Request["ReturnUrl"];
            if (!string.IsNullOrEmpty(returnUrl) && IsLocalUrl(returnUrl))
                defaultPage = returnUrl;
            Response.Redirect(defaultPage);
        
        }
        else
        {
            LogonErrorMessage.Text = BRADETOServer.GetErrorMessage(err);
            LogonErrorMessage.Enabled = true;
            LogonErrorMessage.Visible = true;
        

        }
    }

    protected override bool RequiresLogon()
    {
        return false;
    }

    /// <summary>
    /// Accepts only site-relative paths. A leading ~/ is reduced to /, control and whitespace
    /// characters are rejected, and a second character of / or \ is rejected so the path cannot
    /// name another host. "~/QuickLink.aspx" passes; "//x" fails.
    /// </summary>
    private static bool IsLocalUrl(string url)
    {
        string p = url.StartsWith("~/") ? url.Substring(1) : url;
        if (!p.StartsWith("/"))
            return false;
        foreach (char c in p)
        {
            if (char.IsControl(c) || char.IsWhiteSpace(c))
                return false;
        }
        return p.Length == 1 || (p[1] != '/' && p[1] != '\\');
    }
    protected void PassWord_TextChanged(object sender, EventArgs e)
    {
    }
}
