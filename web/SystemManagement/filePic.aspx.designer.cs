public partial class SystemManagement_filePic
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
    protected global::System.Web.UI.WebControls.TextBox txt_pname;
    protected global::System.Web.UI.WebControls.Button Button2;
    protected global::System.Web.UI.WebControls.Label lblstate;
    protected global::System.Web.UI.WebControls.DataList DataList1;
}
