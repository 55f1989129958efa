/*
 * Dialog that renames one file or folder within its current folder. On first load it shows the
 * last segment of the src query value and stores the full path in session state. Ok_Click joins
 * the folder part of that path with the trimmed new name and asks the file system to rename the
 * item. Success or Cancel closes the dialog; a server error is shown in the dialog.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BRADETO.Titan.Interop;

public partial class RenameDialog : BRADETOPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                string src = Request.QueryString["src"];
                if (string.IsNullOrEmpty(src))
                    CloseDialog(false);
                else
                {
                    // With no slash, LastIndexOf returns -1, so the whole string is shown;
                    // "/a/b.txt" shows "b.txt".
                    int start = src.LastIndexOf('/');
                    From.Text = HttpUtility.HtmlEncode(src.Substring(start + 1));

                    Session["RenameOrigin"] = src;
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

    public RenameDialog()
    {
    }

    protected void Ok_Click(object sender, EventArgs e)
    {
        try
        {
            string src = (string)Session["RenameOrigin"];

            // Nothing happens when the session has lost the origin or the new-name box is empty.
            if (src != null && !string.IsNullOrEmpty(RenameTo.Text))
            {
                string name = RenameTo.Text.Trim();
                // Example: src "/docs/a.txt" with the name "b.txt" gives "/docs/b.txt".
                int end = src.LastIndexOf('/');
                name = src.Substring(0, end + 1) + name;

                BRADETO.Titan.Interop.FileSystem fs = BRADETOServer.CreateFileSystem();
                ServerAPIResult result = fs.RenameFile(BRADETOSession, src, name);
                if (result.ErrorCode == (int)ErrorCodes.SUCCESS)
                    CloseDialog(true);
                else
                {
                    ErrorMessage.Text = BRADETOServer.GetErrorMessage(result.ErrorCode);
                }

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
