public partial class SystemManagement_toDo
{
    protected global::System.Web.UI.WebControls.Label lbl_db;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.Button Button6;
}
