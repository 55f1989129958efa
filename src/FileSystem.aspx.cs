/*
 * Defines two plain data holders. FileItemInfo pairs a path string with an integer attribute
 * value. Behaviors holds one nullable flag for each of download, move, rename, add file, delete,
 * properties and add folder.
 */
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

using Telerik.Web.UI;

using BRADETO.Titan.Interop;

internal struct FileItemInfo
{
    string _path;
    int _attributes;

    internal string Path
    {
        get { return _path; }
        set { _path = value; }
    }

    internal int Attributes
    {
        get { return _attributes; }
        set { _attributes = value; }
    }
}

internal class Behaviors
{
    /// <summary>
    /// A nullable flag stays null until it is set, so "not specified" is kept apart from an
    /// explicit false.
    /// </summary>
    internal bool? download;
    internal bool? move;
    internal bool? rename;
    internal bool? addFile;
    internal bool? delete;
    internal bool? properties;
    internal bool? addFolder;

    public Behaviors()
    {
    }
}
