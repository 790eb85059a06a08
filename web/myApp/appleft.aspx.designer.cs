public partial class myApp_appleft
{
    protected global::AjaxControlToolkit.Accordion Accordion1;
    protected global::System.Web.UI.WebControls.TreeView TreeView1;
    protected global::System.Web.UI.WebControls.TreeView TreeView2;
    protected global::System.Web.UI.WebControls.TreeView TreeView3;
}
