// Stand-in for the Telerik.Web.UI controls, which can't be had here: only the members the site calls,
// built on System.Web's own controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class GridNeedDataSourceEventArgs : EventArgs
    {
    }

    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);

    // Asks for its data before each rendering; GridView renders it.
    public class RadGrid : GridView
    {
        public event GridNeedDataSourceEventHandler NeedDataSource;

        protected override void OnPreRender(EventArgs e)
        {
            if (NeedDataSource != null)
            {
                NeedDataSource(this, new GridNeedDataSourceEventArgs());
                DataBind();
            }
            base.OnPreRender(e);
        }
    }

    // A file input for one or more files; its form posts multipart.
    public class RadUpload : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            Page.Form.Enctype = "multipart/form-data";
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"file\" multiple=\"multiple\" name=\"" + UniqueID + "\" />");
        }
    }

    public class RadProgressManager : Control
    {
    }

    public class RadUploadContext
    {
        public static RadUploadContext Current
        {
            get { return new RadUploadContext(); }
        }

        public UploadedFileCollection UploadedFiles
        {
            get { return new UploadedFileCollection(HttpContext.Current.Request.Files); }
        }
    }

    // The request's posted files, but for file inputs left empty.
    public class UploadedFileCollection : List<UploadedFile>
    {
        internal UploadedFileCollection(HttpFileCollection files)
        {
            for (int i = 0; i < files.Count; i++)
            {
                if (!string.IsNullOrEmpty(files[i].FileName))
                    Add(new UploadedFile(files[i]));
            }
        }
    }

    public class UploadedFile
    {
        readonly HttpPostedFile file;

        internal UploadedFile(HttpPostedFile file)
        {
            this.file = file;
        }

        public string GetName()
        {
            return Path.GetFileName(file.FileName.Replace('\\', '/'));
        }

        public Stream InputStream
        {
            get { return file.InputStream; }
        }
    }
}
