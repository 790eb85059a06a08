public partial class SystemManagement_updateUsers
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txtlogin;
    protected global::System.Web.UI.WebControls.TextBox txtpassword;
    protected global::System.Web.UI.WebControls.TextBox txtuname;
    protected global::System.Web.UI.WebControls.TextBox txtWorkNo;
    protected global::System.Web.UI.WebControls.DropDownList dropdRole;
    protected global::System.Web.UI.WebControls.DropDownList dropdCompany;
    protected global::System.Web.UI.WebControls.DropDownList dropdsector;
    protected global::System.Web.UI.WebControls.DropDownList dropdDuty;
    protected global::System.Web.UI.WebControls.TextBox txtmail;
    protected global::System.Web.UI.WebControls.TextBox txtphone;
    protected global::System.Web.UI.WebControls.TextBox txtmobile;
    protected global::System.Web.UI.WebControls.TextBox txtFtppath;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txt_space;
    protected global::System.Web.UI.WebControls.CheckBox approverYes;
    protected global::System.Web.UI.WebControls.CheckBox chkPause;
    protected global::System.Web.UI.WebControls.Button Button1au;
    protected global::System.Web.UI.WebControls.Button Button2au;
    protected global::System.Web.UI.WebControls.Label Label2;
}
