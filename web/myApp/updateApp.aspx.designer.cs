public partial class myApp_updateApp
{
    protected global::System.Web.UI.WebControls.Label lbl_title;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
}
