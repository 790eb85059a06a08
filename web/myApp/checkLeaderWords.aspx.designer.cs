public partial class myApp_checkLeaderWords
{
    protected global::System.Web.UI.WebControls.Label lbl_fileno;
    protected global::System.Web.UI.WebControls.Label lbl_fname;
}
