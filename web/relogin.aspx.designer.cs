public partial class relogin
{
    protected global::System.Web.UI.WebControls.TextBox txtLoginId;
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    protected global::System.Web.UI.WebControls.Button btnLogin;
    protected global::System.Web.UI.WebControls.Label lblMsg;
}
