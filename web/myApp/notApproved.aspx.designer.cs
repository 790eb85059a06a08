public partial class myWorks_notApproved
{
    protected global::System.Web.UI.WebControls.Label lbl_state;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
}
