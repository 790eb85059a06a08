public partial class SystemManagement_addDicValue
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lbl_dname;
    protected global::System.Web.UI.WebControls.TextBox TextBox6;
    protected global::System.Web.UI.WebControls.TextBox txtssss;
    protected global::System.Web.UI.WebControls.DropDownList drop_mapDataName;
    protected global::System.Web.UI.WebControls.DropDownList drop_mapNameValue;
    protected global::System.Web.UI.WebControls.Button Button3;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.GridView GridView1;
}
