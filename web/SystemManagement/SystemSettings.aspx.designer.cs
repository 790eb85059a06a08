public partial class SystemManagement_SystemSettings
{
    protected global::System.Web.UI.WebControls.TextBox TxtMail;
    protected global::System.Web.UI.WebControls.TextBox TxtPwd;
    protected global::System.Web.UI.WebControls.TextBox TxtSmtp;
    protected global::System.Web.UI.WebControls.TextBox TxtPop3;
    protected global::System.Web.UI.WebControls.TextBox TxtBackUpRoot;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList3;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
    protected global::System.Web.UI.WebControls.CheckBox chk_toCheck;
    protected global::System.Web.UI.WebControls.CheckBox chk_saveOldVer;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox2;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox3;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox14;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox5;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox6;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox7;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox8;
    protected global::System.Web.UI.WebControls.CheckBox chk_mgtTree;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox11;
    protected global::System.Web.UI.WebControls.CheckBox chk_singleFile;
    protected global::System.Web.UI.WebControls.TextBox txt_ip;
    protected global::System.Web.UI.WebControls.TextBox txt_sa;
    protected global::System.Web.UI.WebControls.TextBox txt_sa_pwd;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txt_pspace;
}
