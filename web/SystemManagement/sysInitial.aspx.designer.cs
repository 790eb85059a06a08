public partial class SystemManagement_sysInitial
{
    protected global::System.Web.UI.WebControls.CheckBox Checkbox2;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox3;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox4;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox5;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox6;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox8;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox10;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox11;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox12;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox13;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox14;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox15;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox16;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox18;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox19;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox20;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox21;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox22;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox23;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox24;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox25;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox26;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox27;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox28;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox29;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox31;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox32;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox33;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox30;
    protected global::System.Web.UI.WebControls.TextBox sys_treeName;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.Label lbl1;
}
