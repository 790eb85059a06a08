public partial class SystemManagement_folderMgt
{
    protected global::System.Web.UI.WebControls.TextBox txt_treeName;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Label lblState;
}
