public partial class noticeHome
{
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.Repeater Repeater1;
}
