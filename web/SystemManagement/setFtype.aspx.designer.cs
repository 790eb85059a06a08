public partial class SystemManagement_setFtype
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText Text1;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
    protected global::System.Web.UI.WebControls.DataList DataList1;
    protected global::System.Web.UI.WebControls.Label lblCurrent;
    protected global::System.Web.UI.WebControls.Label lblTotal;
    protected global::System.Web.UI.WebControls.LinkButton linkbPrev;
    protected global::System.Web.UI.WebControls.LinkButton linkbNext;
}
