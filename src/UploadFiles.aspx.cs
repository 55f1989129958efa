/*
 * Receives posted files and writes each one into a folder through the server file system. The
 * folder and session come from the query string built by the upload client page, so this page
 * skips the logon check and passes the session value to every file system call itself. Page_Load
 * discards a path that does not start with / after trimming, then calls SaveFile for each posted
 * file. SaveFile creates the target file, copies the upload in 8 KB blocks, and on a write error
 * sets status 500 and deletes the partial file.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BRADETO.Titan.Interop;

public partial class UploadFiles : BRADETOPage
{
    const int BufferSize = 8192;

    protected override bool RequiresLogon()
    {
        // bypass login checks

        return false;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string session = Request.QueryString["session"];
        string path = Request.QueryString["path"];

        if (path != null)
        {
            path = path.Trim();
            if (!path.StartsWith("/"))
                path = null;
        }

        if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(session))
        {
            HttpFileCollection files = Request.Files;
            for (int f = 0; f < files.Count; ++f)
            {
                HttpPostedFile file = files[f];

                SaveFile(path, session, file);
            }
        }
    }

    private void SaveFile(string path, string session, HttpPostedFile file)
    {
        string filename = Server.UrlDecode(file.FileName);
        // Backslashes in client file names become slashes, and a slash is added only when neither
        // side has one: "/docs" plus "a.txt" gives "/docs/a.txt".
        filename = filename.Replace('\\','/');
        if (!path.EndsWith("/") && !filename.StartsWith("/"))
            path += "/";
        path += filename;

        System.IO.Stream stream = file.InputStream;
        ServerAPIResult result = BRADETOFileSystem.OpenFileStream(session, path, (int)BRADETOFileOpenFlags.eCreateNew, stream.Length);
        if (result.ErrorCode == (int)ErrorCodes.SUCCESS)
        {
            BRADETOStream fileStream = result.Result as BRADETOStream;
            if (fileStream != null)
            {
                byte[] buff = new byte[BufferSize];
                while (stream.Position < stream.Length && result.ErrorCode == (int)ErrorCodes.SUCCESS)
                {
                    int read = stream.Read(buff, 0, BufferSize);
                    if (read <= 0)
                        break;

                    result = fileStream.Write(buff, read);
                }

                if (result.ErrorCode != (int)ErrorCodes.SUCCESS)
                {
                    Response.StatusCode = 500;
                    fileStream.Close();
                    BRADETOFileSystem.DeleteFile(session, path);
                }

                fileStream.Close();
            }
        }
        else
        {
            Response.StatusCode = 500;
            Response.StatusDescription = "Can't upload the file";
        }
    }
}
