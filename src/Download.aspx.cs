/*
 * Streams one file or folder named in session state back to the browser as an attachment.
 * Page_Load reads the path from the session, clears that entry so a reload without a new value
 * finds no path, and passes the path to StreamContent. StreamContent opens a read stream through
 * the server file system, using a folder stream for container elements, and copies it to the
 * response in 16 KB chunks. When nothing is streamed, an empty HTML page is written instead.
 */
using System;
using System.Web;
using System.Web.UI;

using BRADETO.Titan.Interop;

public partial class Download : BRADETOPage
{
    /// <summary>
    /// Returns true once a stream was opened and copying began, even if copying stopped early on an
    /// error or a disconnect. Returns false for an empty path, a failed open or a result that is
    /// not a stream; exceptions are logged, not thrown.
    /// </summary>
    protected bool StreamContent(string path)
    {
        bool success = false;
        try
        {
            if (!string.IsNullOrEmpty(path))
            {
                BRADETO.Titan.Interop.FileSystem fs = BRADETOServer.CreateFileSystem();
                ServerAPIResult result = null;
                // Quick-link sessions open the path directly as a read-only file. Other sessions
                // first look up the element so a folder can be opened as a folder stream; a null
                // element leaves result null, and the method returns false.
                if (GetSessionIsQuickLink())
                {
                    result = fs.OpenFileStream(BRADETOSession, path, (int)BRADETOFileOpenFlags.eReadOnly, 0);
                }
                else
                {
                    FileElement element = RemoteContentProvider.GetFileElement(this, path);
                    if (element != null)
                    {
                        // The element counts as a container only when the container flag bit is
                        // set in Behavior.
                        if ((element.Behavior & (int)BehaviorFlags.eContainer) == (int)BehaviorFlags.eContainer)
                            result = fs.OpenFolderStream(BRADETOSession, path);
                        else
                            result = fs.OpenFileStream(BRADETOSession, path, (int)BRADETOFileOpenFlags.eReadOnly, 0);
                    }
                }
                
                if (result != null && result.ErrorCode == (int)ErrorCodes.SUCCESS && result.Result != null)
                {
                    BRADETOStream stream = result.Result as BRADETOStream;
                    if (stream != null)
                    {
                        string OriginalName = stream.Name;
                        // For quick links, the file name offered to the browser comes from the
                        // session rather than from the stream.
                        if (GetSessionIsQuickLink())
                            OriginalName = (string)Session["DownloadOriginalFile"];


                        
                        byte[] buff = new byte[16 * 1024];
                        int read = 1;
                        try
                        {
                            Response.ContentType = (string)Session["DownloadMimeType"];
                            string disposition = "attachment; filename=\"" + OriginalName + "\"";
                            Response.AppendHeader("content-disposition", disposition);
                            Response.Flush();

                            // Reading stops when the stream returns zero or the client
                            // disconnects; read starts at 1 only so the loop is entered.
                            while (read > 0 && Response.IsClientConnected)
                            {
                                read = stream.Read(buff.Length, buff);
                                if (read > 0)
                                {
                                    // BinaryWrite sends the whole array, so a short final read,
                                    // for example 5000 of 16384 bytes, is copied into an array of
                                    // exactly that size.
                                    byte[] outBuf = new byte[read];
                                    Array.Copy(buff, outBuf, read);

                                    Response.BinaryWrite(outBuf);
                                    Response.Flush();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                        }
                        stream.Close();
                        success = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }

        return success;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string path = (string)Session["DownloadItem"];
            Session["DownloadItem"] = null;
            Response.Clear();

            if (!StreamContent(path))
            {
                // nothing to download...
                Response.ContentType = "text/html";
                Response.Write("<html></html>");
            }

            // Ending the response here keeps page markup from following the streamed bytes.
            Response.End();
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }
}
