public partial class Document_verback
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.GridView GridView2;
    protected global::System.Web.UI.WebControls.TextBox txt_note;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Label lbl_state;
}
