public partial class Document_lotAdd
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden2;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden3;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden4;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden5;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden6;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden7;
    protected global::System.Web.UI.WebControls.Button Button1;
}
