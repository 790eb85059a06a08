public partial class myWorks_checkLeaderWords
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lbl_fileno;
    protected global::System.Web.UI.WebControls.Label lbl_fname;
}
