public partial class myWorks_MeToSend
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.Button Button5;
    protected global::System.Web.UI.WebControls.Label Label7;
    protected global::System.Web.UI.WebControls.GridView GridView2;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
    protected global::System.Web.UI.WebControls.Label lbl_topic;
    protected global::System.Web.UI.WebControls.Panel panel_file;
    protected global::System.Web.UI.WebControls.TextBox TextBox2;
    protected global::System.Web.UI.WebControls.TextBox txtyc;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD1;
    protected global::System.Web.UI.WebControls.DropDownList dropd_h;
    protected global::System.Web.UI.WebControls.DropDownList dropd_m;
    protected global::System.Web.UI.WebControls.DropDownList dropd_s;
    protected global::System.Web.UI.WebControls.CheckBox chk_prints;
    protected global::System.Web.UI.WebControls.CheckBox chk_downloads;
    protected global::System.Web.UI.WebControls.Panel panel_receiver;
    protected global::System.Web.UI.WebControls.CheckBox chk_group;
    protected global::System.Web.UI.WebControls.DropDownList drop_receiver_group;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource22;
    protected global::System.Web.UI.WebControls.GridView GridView22;
    protected global::System.Web.UI.WebControls.Button Button11;
    protected global::System.Web.UI.WebControls.Button Button22;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource11;
    protected global::System.Web.UI.WebControls.GridView GridView11;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox3;
    protected global::System.Web.UI.WebControls.CheckBox CheckBox4;
    protected global::System.Web.UI.WebControls.Button Button2;
    protected global::System.Web.UI.WebControls.Button Button3;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.Button Button4;
    protected global::System.Web.UI.WebControls.Label Label3;
}
