public partial class SystemManagement_folderMgt
{
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected global::System.Web.UI.WebControls.TextBox txt_treeName;
    protected global::System.Web.UI.WebControls.TextBox txt_folder;
    protected global::System.Web.UI.WebControls.TextBox txt_fc;
    protected global::System.Web.UI.WebControls.TextBox txt_intnum;
    protected global::System.Web.UI.WebControls.DropDownList dpd_checker;
    protected global::System.Web.UI.WebControls.DropDownList dpd_approver;
    protected global::System.Web.UI.WebControls.DropDownList dpd_sender;
    protected global::System.Web.UI.WebControls.DropDownList dpd_lendapprover;
    protected global::System.Web.UI.WebControls.DropDownList dpd_updateapprover;
    protected global::System.Web.UI.WebControls.DropDownList dpd_delapprover;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Label lblState;
}
