public partial class SystemManagement_addUser
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txt_loginid;
    protected global::System.Web.UI.WebControls.TextBox txt_password;
    protected global::System.Web.UI.WebControls.TextBox txt_uname;
    protected global::System.Web.UI.WebControls.TextBox txt_WorkNo;
    protected global::System.Web.UI.WebControls.DropDownList pdp_role;
    protected global::System.Web.UI.WebControls.DropDownList pdp_company;
    protected global::System.Web.UI.WebControls.DropDownList dpd_sector;
    protected global::System.Web.UI.WebControls.DropDownList dpd_position;
    protected global::System.Web.UI.WebControls.TextBox txt_mailbox;
    protected global::System.Web.UI.WebControls.TextBox txt_phone;
    protected global::System.Web.UI.WebControls.TextBox txt_mobile;
    protected global::System.Web.UI.WebControls.TextBox txt_fpath;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txt_space;
    protected global::System.Web.UI.WebControls.CheckBox chk_approverYes;
    protected global::System.Web.UI.WebControls.CheckBox chk_pause;
    protected global::System.Web.UI.WebControls.Button Button1au;
    protected global::System.Web.UI.WebControls.Button Button2au;
    protected global::System.Web.UI.WebControls.Label Label2;
}
