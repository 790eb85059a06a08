public partial class myWorks_toCheck
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
    protected global::System.Web.UI.WebControls.GridView GridView2;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
    protected global::System.Web.UI.WebControls.RadioButton RadioButton3;
    protected global::System.Web.UI.WebControls.TextBox TextBox5;
    protected global::System.Web.UI.WebControls.Label lbl_loginid;
    protected global::System.Web.UI.WebControls.Button btn_select;
    protected global::System.Web.UI.WebControls.Panel panel_select;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_uname;
    protected global::System.Web.UI.WebControls.GridView gridv_uname;
    protected global::System.Web.UI.WebControls.TextBox TextBox3;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox09;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox10;
    protected global::System.Web.UI.WebControls.Button Button2;
    protected global::System.Web.UI.WebControls.Button Button3;
    protected global::System.Web.UI.WebControls.Label Label3;
}
