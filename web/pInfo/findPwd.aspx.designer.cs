public partial class pInfo_findPwd
{
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.TextBox TextBox2;
    protected global::System.Web.UI.HtmlControls.HtmlInputSubmit Button1;
    protected global::System.Web.UI.WebControls.Label Label1;
}
