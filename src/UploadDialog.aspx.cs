/*
 * Dialog page that uploads files into a target folder. The first load copies the parent folder
 * from the query string into a hidden field and wires the Upload button to a client handler that
 * receives that folder. On the upload postback, each file RadUpload received is created under that
 * folder on the server and copied over in fixed-size chunks. Any failure is recorded as the
 * server's last error. Cancel and upload both finish by emitting a client call to uploadComplete.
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

using Telerik.Web.UI;

using ASP;
using BRADETO.Titan.Interop;


public class UploadDialog : BRADETOPage, IRequiresSessionState
{
    /// <summary>
    /// Chunk size in bytes for each write. A 20000-byte file goes over as writes of 8192, 8192 and
    /// 3616 bytes.
    /// </summary>
    const int StreamTransferSize = 8192;

    protected Label InjectScript;
    protected HiddenField UploadDir;
    protected Button UploadBtn;
    protected ScriptManager ScriptManager1;
    protected Localize InstructionMsg;
    protected RadUpload RadUpload;
    protected RadProgressManager RadProgressManager;
    protected Button Upload;
    protected Button Close;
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
                // The hidden field posts back with the form, so UploadButton_Click reads the same
                // folder later.
                UploadDir.Value = Request.QueryString["parent"];

                if (string.IsNullOrEmpty(UploadDir.Value))
                {
                    CloseDialog(false);
                }
                else
                {
                    // The folder is JavaScript-string encoded before it is placed inside the
                    // single-quoted argument. The handler's return value decides whether the click
                    // posts back.
                    Upload.Attributes.Add("onclick", "return onUploadDlgOk('" + HttpUtility.JavaScriptStringEncode(UploadDir.Value) + "','" + Upload.UniqueID + "');");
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
        // Emits the same uploadComplete call a finished upload does, then closes the dialog
        // reporting false.
        ClientScript.RegisterClientScriptBlock(typeof(UploadDialog), "forceupdate",
            "<script>uploadComplete();</script>");
        CloseDialog(false);
    }

    protected void UploadButton_Click(object sender, EventArgs e)
    {
        try
        {
            UploadedFileCollection files = RadUploadContext.Current.UploadedFiles;
            // With no uploaded files, nothing is written and no uploadComplete script is emitted.
            if (files.Count > 0)
            {
                for(int i = 0; i < files.Count; i++)
                {
                    UploadedFile file = files[i];
                    string fileName = file.GetName();

                    // A file whose name comes back null is skipped without any error.
                    if (fileName != null)
                    {
                        // The using block disposes each input stream after its file is handled,
                        // whether or not the server accepted it.
                        using (System.IO.Stream stream = file.InputStream)
                        {
                            if (stream != null)
                            {
                                string fullPath = ConcatenatePath(UploadDir.Value, fileName);
                                // The file is opened with the eCreateNew flag and the stream's
                                // total length. Any non-success reply skips the copy and only
                                // records an error.
                                ServerAPIResult apiResult = BRADETOFileSystem.OpenFileStream(BRADETOSession, fullPath, (int)BRADETOFileOpenFlags.eCreateNew, stream.Length);
                                if (apiResult.ErrorCode == (int)ErrorCodes.SUCCESS)
                                {
                                    BRADETOStream fileStream = apiResult.Result as BRADETOStream;
                                    if (fileStream != null)
                                    {
                                        // The loop ends at the end of the stream, on the first
                                        // failed write, or when Read returns nothing. apiResult is
                                        // reassigned by each write, so a failed write ends the
                                        // loop.
                                        while(stream.Position < stream.Length && apiResult.ErrorCode == (int)ErrorCodes.SUCCESS)
                                        {
                                            byte[] buffer = new byte[StreamTransferSize];
                                            int read = stream.Read(buffer, 0, StreamTransferSize);
                                            if (read <= 0) break;
                                            apiResult = fileStream.Write(buffer, read);
                                        }

                                        // After a failed write, the error is recorded, the stream
                                        // is closed and the partly written file is deleted.
                                        if (apiResult.ErrorCode != (int)ErrorCodes.SUCCESS)
                                        {
                                            // Codes 1010 and 1007 get the fixed texts "Quota
                                            // exceeded" and "Can't create file"; every other code
                                            // uses the server's own message.
                                            if (apiResult.ErrorCode == 1010)
                                            {
                                                GetServer().SetLastError(apiResult.ErrorCode, "Quota exceeded");
                                            }
                                            else if (apiResult.ErrorCode == 1007)
                                            {
                                                GetServer().SetLastError(apiResult.ErrorCode, "Can't create file");
                                            }
                                            else
                                            {
                                                GetServer().SetLastError(apiResult.ErrorCode, GetServer().GetErrorMessage(apiResult.ErrorCode));
                                            }

                                            fileStream.Close();
                                            BRADETOFileSystem.DeleteFile(BRADETOSession, fullPath);
                                        }

                                        fileStream.Close();
                                    }
                                }
                                else if (apiResult.ErrorCode == 1010)
                                {
                                    GetServer().SetLastError(apiResult.ErrorCode, "Quota exceeded");
                                }
                                else if (apiResult.ErrorCode == 1007)
                                {
                                    GetServer().SetLastError(apiResult.ErrorCode, "Can't create file");
                                }
                                else
                                {
                                    GetServer().SetLastError(apiResult.ErrorCode, GetServer().GetErrorMessage(apiResult.ErrorCode));
                                }
                            }
                        }
                    }
                }

                // Emitted once after all files are processed, even if some of them failed.
                ClientScript.RegisterClientScriptBlock(typeof(UploadDialog), "forceupdate",
                    "<script>uploadComplete();</script>"); 
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }
}
