/*
 * Renders one folder of the logged-on session. A download query value is put into session state
 * for Download.aspx; otherwise the path value, "/" by default, is listed from the server as HTML
 * table rows. Each row's links reopen this page on a subfolder, download through the download
 * value, or open the rename and properties dialogs in popups.
 */
using System;
using System.Text;
using System.Web;

using BRADETO.Titan.Interop;

// Lists a folder of the user's; its links open the folders, the downloads and the dialogs.
public partial class Content : BRADETOPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string download = Request.QueryString["download"];
        if (!string.IsNullOrEmpty(download))
        {
            Session["DownloadItem"] = download;
            Session["DownloadMimeType"] = MimeMapping.GetMimeMapping(download);
            // The redirect ends the response, so a download request never reaches the listing.
            Response.Redirect("~/Download.aspx");
        }

        string path = Request.QueryString["path"];
        if (string.IsNullOrEmpty(path))
            path = "/";
        Folder.Text = HttpUtility.HtmlEncode(path);
        FolderActions.Text = Dialog("New folder", "NewFolderDialog.aspx?parent=", path)
            + Dialog("Upload", "UploadDialog.aspx?parent=", path)
            + Dialog("Upload client", "UploadClient.aspx?parent=", path);

        ServerAPIResult result = BRADETOServer.GetFolderContents(BRADETOSession, path);
        if (result.ErrorCode != (int)ErrorCodes.SUCCESS)
        {
            // The dialog links built above still show when the listing fails.
            ErrorMessage.Text = BRADETOServer.GetErrorMessage(result.ErrorCode);
            return;
        }

        StringBuilder rows = new StringBuilder();
        foreach (DataRecord record in (DataRecord[])result.Result)
        {
            FileElement item = new FileElement(record);
            string itemPath = ConcatenatePath(path, item.Name);
            string name = HttpUtility.HtmlEncode(item.Name);
            // Link inserts its text as is, so the name is HTML-encoded first and wrapped as a link
            // only for folders.
            if (item.Type == "Folder")
                name = Link(name, "Content.aspx?path=" + HttpUtility.UrlEncode(itemPath), "");
            rows.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}{5}{6}</td></tr>\n",
                name, item.Type, item.Size, item.Modified,
                Link("Download", "Content.aspx?download=" + HttpUtility.UrlEncode(itemPath), "") + " ",
                Dialog("Rename", "RenameDialog.aspx?src=", itemPath),
                Dialog("Properties", "PropertiesDialog.aspx?src=", itemPath));
        }
        Listing.Text = rows.ToString();
    }

    static string Dialog(string text, string url, string path)
    {
        // Url-encoding keeps the "&" of "/Q&A.txt" as "%26" inside the query value. The onclick
        // opens a 480 by 360 popup and returns false, so the listing page itself stays.
        return Link(text, url + HttpUtility.UrlEncode(path), " onclick=\"window.open(this.href, '_blank', 'width=480,height=360'); return false;\"") + " ";
    }

    static string Link(string text, string url, string attributes)
    {
        return "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\"" + attributes + ">" + text + "</a>";
    }
}
