/*
 * Dialog page that shows the properties of one file system item. The first load takes the item
 * path from the src query string and normalises its slashes. It puts the last path segment into
 * the page title and stores the path in session under PropertySource. When the grid asks for data,
 * that stored path goes to the server's GetProperties call. The returned record becomes a
 * two-column name/value table of name, type, last-modified time and size.
 */
using System;
using System.Data;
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

public class PropertiesDialog : BRADETOPage, IRequiresSessionState
{
    protected Localize NameField;
    protected Localize AttributeField;
    protected Localize LastModifiedField;
    protected Localize FileSizeField;
    protected ScriptManager ScriptManager;
    protected Localize PropertyMessage;
    protected Label InjectScript;
    protected RadGrid PropertyGrid;
    protected Table PropertyTable;
    protected Label ErrorMessage;
    protected Button Ok;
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
                string objName = "";
                string src = Request.QueryString["src"];
                if (!string.IsNullOrEmpty(src))
                {
                    // Backslashes become forward slashes so one LastIndexOf finds the last
                    // segment: "\docs\a.txt" becomes "/docs/a.txt", pos is 5, and the name is
                    // "a.txt".
                    src = src.Replace('\\', '/').Trim();
                    int pos = src.LastIndexOf('/');
                    // A lone "/" (pos 0, length 1) fails this test and is used whole. A path with
                    // no slash (pos -1) is also used whole. A trailing slash, as in "/docs/",
                    // yields an empty name.
                    if (pos >= 0 && src.Length > 1)
                    {
                        objName = src.Substring(pos + 1);
                    }
                    else if (pos <= 0)
                    {
                        objName = src;
                    }
                }
                else
                {
                    CloseDialog(false);
                }

                // The name is HTML-encoded before it goes into the title, and it stays empty when
                // no src was given.
                Page.Title = HttpUtility.HtmlEncode(objName) + " " + PropertyMessage.Text;

                // PropertyGrid_NeedDataSource reads this value when the grid binds. If src was
                // missing, the null or empty query value is stored as is.
                Session["PropertySource"] = src;
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    /// <summary>
    /// Builds one two-cell row and appends it to PropertyTable. For example, ("Size", "10") renders
    /// as "Size:" beside "10", styled by the propertiesName and propertiesValue classes.
    /// </summary>
    private void AddRow(string field1, string field2)
    {
        try
        {
            TableRow row = new TableRow();
            TableCell cell1 = new TableCell();
            cell1.CssClass = "propertiesName";
            cell1.Text = field1 + ":";

            TableCell cell2 = new TableCell();
            cell2.CssClass = "propertiesValue";
            cell2.Text = field2;

            row.Cells.Add(cell1);
            row.Cells.Add(cell2);

            PropertyTable.Rows.Add(row);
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

    protected void Ok_Click(object sender, EventArgs e)
    {
        CloseDialog(false);
    }

    /// <summary>
    /// Raised when the RadGrid binds. It depends on Page_Load having stored PropertySource first,
    /// and it queries the server each time it runs.
    /// </summary>
    protected void PropertyGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
    {
        try
        {
            FileSystem fileSystem = BRADETOServer.CreateFileSystem();
            if (fileSystem != null)
            {
                ServerAPIResult apiResult = fileSystem.GetProperties(BRADETOSession, (string)Session["PropertySource"], "");
                if (apiResult.ErrorCode == (int)ErrorCodes.SUCCESS)
                {
                    // If the result is not a DataRecord, the grid gets no data source and no error
                    // text is set.
                    DataRecord dataRecord = apiResult.Result as DataRecord;
                    if (dataRecord != null)
                    {
                        // Row labels come from the page's localized field captions, and the values
                        // come from FileElement's reading of the record.
                        DataTable dataTable = new DataTable();
                        dataTable.Columns.Add("Name");
                        dataTable.Columns.Add("Value");

                        FileElement file = new FileElement(dataRecord);
                        object[] row = null;

                        row = new object[] { NameField.Text, file.Name };
                        dataTable.Rows.Add(row);

                        row = new object[] { AttributeField.Text, file.Type };
                        dataTable.Rows.Add(row);

                        row = new object[] { LastModifiedField.Text, file.Modified };
                        dataTable.Rows.Add(row);

                        row = new object[] { FileSizeField.Text, file.Size };
                        dataTable.Rows.Add(row);

                        PropertyGrid.DataSource = dataTable;
                    }
                }
                else
                {
                    // A failed lookup leaves the grid without data and shows the server's message
                    // for the code.
                    ErrorMessage.Text = BRADETOServer.GetErrorMessage(apiResult.ErrorCode);
                }
            }

        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }
}
