public partial class showLocal
{
    protected global::System.Web.UI.WebControls.TreeView TreeView1;
}
