/*
 * Dialog page that prepares the upload target for the client side. Page_Load builds a URL to
 * UploadFiles.aspx in the same folder as this page, carrying the parent folder and the current
 * session as encoded query values. It writes that URL into the value attribute of the uploadId and
 * uploadId2 controls when they exist. Without a parent folder, the dialog closes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BRADETO.Titan.Interop;

public partial class UploadClient : BRADETOPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string uploadUrl = GetUploadUrl(Request.QueryString["parent"]);

        if (uploadUrl != null)
        {
            HtmlControl uploadIdcontrol = (HtmlControl)this.FindControl("uploadId");
            if (uploadIdcontrol != null)
            {
                uploadIdcontrol.Attributes["value"] = uploadUrl;
            }

            uploadIdcontrol = (HtmlControl)this.FindControl("uploadId2");
            if (uploadIdcontrol != null)
            {
                uploadIdcontrol.Attributes["value"] = uploadUrl;
            }
        }
        else
        {
            CloseDialog(false);
        }
    }

    protected string GetUploadUrl(string directory)
    {
        if (string.IsNullOrEmpty(directory))
        {
            return null;
        }
        
        string queryString = "path=" + Server.UrlEncode(directory) + "&session=" + Server.UrlEncode(BRADETOSession);

        string uploadUrl = Request.Url.GetLeftPart(UriPartial.Path);
        // Cuts the page name off the path after the last slash so the upload page resolves next to
        // this one.
        uploadUrl = uploadUrl.Remove(uploadUrl.LastIndexOf("/") + 1);
        uploadUrl += "UploadFiles.aspx?" + queryString;
        
        return uploadUrl;
    }
    protected void Cancel_Click(object sender, EventArgs e)
    {
        CloseDialog(true);
    }
}
