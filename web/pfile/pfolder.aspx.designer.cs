public partial class pfile_pfolder
{
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl mydiv1;
    protected global::System.Web.UI.WebControls.Label lbl_state;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.GridView GridView2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
}
