public partial class SystemManagement_add_user_adds
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txt_name;
    protected global::System.Web.UI.WebControls.DropDownList dpd_zd;
    protected global::System.Web.UI.WebControls.DropDownList dpd_yes;
    protected global::System.Web.UI.WebControls.DropDownList dpd_mj;
    protected global::System.Web.UI.WebControls.DropDownList dpd_mjvalue;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Button btn_reset;
    protected global::System.Web.UI.WebControls.Label lblState;
}
