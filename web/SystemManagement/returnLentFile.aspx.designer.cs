public partial class SystemManagement_returnLentFile
{
    protected global::System.Web.UI.WebControls.ImageButton toexcel;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden output_sql;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden output_name;
    protected global::System.Web.UI.WebControls.ImageButton img_return;
    protected global::System.Web.UI.WebControls.ImageButton img_del;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
    protected global::System.Web.UI.WebControls.Label lblstate;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.TextBox txtKeyword;
    protected global::System.Web.UI.WebControls.DropDownList dpdKeywords;
    protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox Checkbox1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD2;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.WebControls.Label lbl_state;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.GridView GridView1;
}
