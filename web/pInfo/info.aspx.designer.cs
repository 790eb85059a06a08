public partial class pInfo_info
{
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::System.Web.UI.WebControls.Label Label5;
    protected global::System.Web.UI.WebControls.Label Label8;
    protected global::System.Web.UI.WebControls.Label Label9;
    protected global::System.Web.UI.WebControls.Label Label10;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txt_tel;
    protected global::System.Web.UI.WebControls.Button btnTel;
    protected global::System.Web.UI.WebControls.Label lbl_tel;
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.Label lbl_msg;
    protected global::System.Web.UI.WebControls.TextBox lbl_pRoot;
    protected global::System.Web.UI.WebControls.Button Button2;
    protected global::System.Web.UI.WebControls.Label lbl_pRootState;
    protected global::System.Web.UI.WebControls.TextBox lbl_ftpRoot;
    protected global::System.Web.UI.WebControls.Button Button3;
    protected global::System.Web.UI.WebControls.Label lbl_ftpRootState;
}
