public partial class myWorks_left
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::AjaxControlToolkit.Accordion Accordion1;
    protected global::System.Web.UI.WebControls.TreeView treeV_sendFile;
}
