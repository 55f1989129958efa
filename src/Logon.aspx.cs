/*
 * Logs a user on without needing a logon itself. Success stores the server's session id, drops any
 * quick link flag and goes to Content.aspx; failure shows the server's message.
 */
using System;
using System.Web;

using BRADETO.Titan.Interop;

public partial class Logon : BRADETOPage
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        ServerAPIResult result = BRADETOServer.Logon(UserName.Text, Password.Text);
        if (result.ErrorCode == (int)ErrorCodes.SUCCESS)
        {
            BRADETOSession = (string)result.Result;
            Session.Remove("IsQuickLink");
            Response.Redirect("~/Content.aspx");
        }
        else
        {
            ErrorMessage.Text = BRADETOServer.GetErrorMessage(result.ErrorCode);
        }
    }

    protected override bool RequiresLogon()
    {
        return false;
    }
}
