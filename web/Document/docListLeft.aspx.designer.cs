public partial class Document_OperationDocuments
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TreeView TreeView1;
}
