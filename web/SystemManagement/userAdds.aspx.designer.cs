public partial class SystemManagement_userAdds
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DataList DataList1;
}
