public partial class SystemManagement_addRole
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txt_rolename;
    protected global::System.Web.UI.WebControls.DropDownList dpd_roleType;
    protected global::System.Web.UI.WebControls.CheckBox chk_sys;
    protected global::System.Web.UI.WebControls.CheckBox chk_sysMgt;
    protected global::System.Web.UI.WebControls.CheckBox chk_folderMgt;
    protected global::System.Web.UI.WebControls.CheckBox chk_ftpMgt;
    protected global::System.Web.UI.WebControls.CheckBox chk_userRoleMgt;
    protected global::System.Web.UI.WebControls.CheckBox chk_othersMgt;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Label lblState;
}
