public partial class Document_addRelated
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.TreeView TreeView1;
    protected global::System.Web.UI.WebControls.Button Button1;
}
