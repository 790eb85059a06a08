public partial class Document_updateVer
{
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.TextBox TextBox2;
    protected global::System.Web.UI.WebControls.TextBox TxtOldVer;
    protected global::System.Web.UI.WebControls.TextBox TextBox3;
    protected global::System.Web.UI.WebControls.TextBox TxtPeople2;
    protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
    protected global::System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected global::System.Web.UI.WebControls.CheckBox chk_sameName;
    protected global::System.Web.UI.WebControls.CheckBox chk_saveOld;
    protected global::System.Web.UI.WebControls.CheckBox chk_EAYes;
    protected global::System.Web.UI.WebControls.DropDownList dpdfilestate;
    protected global::System.Web.UI.WebControls.TextBox txt_checker_name;
    protected global::System.Web.UI.WebControls.TextBox txt_approver_name;
    protected global::System.Web.UI.WebControls.TextBox txt_checker;
    protected global::System.Web.UI.WebControls.TextBox txt_approver;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl menu3;
    protected global::System.Web.UI.WebControls.Label lbl_checker;
    protected global::System.Web.UI.WebControls.RadioButton radiob1;
    protected global::System.Web.UI.WebControls.RadioButton radiob2;
    protected global::System.Web.UI.WebControls.TextBox txb_checker;
    protected global::System.Web.UI.WebControls.TextBox txb_selectedUsers;
    protected global::System.Web.UI.WebControls.DataList DataList2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected global::System.Web.UI.WebControls.TextBox TxtMemo;
    protected global::System.Web.UI.WebControls.Label Label1;
}
