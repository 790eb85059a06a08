public partial class SystemManagement_data_backup
{
    protected global::System.Web.UI.WebControls.TextBox txt_goalPath;
    protected global::System.Web.UI.WebControls.DropDownList dropd_period;
    protected global::System.Web.UI.WebControls.DropDownList dropd_days;
    protected global::System.Web.UI.WebControls.RadioButton Radio1;
    protected global::System.Web.UI.WebControls.RadioButton Radio2;
    protected global::System.Web.UI.WebControls.Button btn_save;
    protected global::System.Web.UI.WebControls.Button btn_backup;
    protected global::System.Web.UI.WebControls.Label lbl_state;
}
