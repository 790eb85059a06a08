public partial class SystemManagement_FileRight
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txt_userlist;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.DataList DataList1;
    protected global::System.Web.UI.WebControls.Button btn_submit;
    protected global::System.Web.UI.WebControls.Label Label1;
}
