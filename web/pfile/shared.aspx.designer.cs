public partial class pfile_shared
{
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
    protected global::System.Web.UI.WebControls.GridView GridView3;
    protected global::System.Web.UI.WebControls.GridView GridView4;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
}
