public partial class pfile_createpfile
{
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden log;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden sqlcon;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden pwd;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden treeid;
}
