public partial class SystemManagement_addRoleQX
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.TreeView TreeView1;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.WebControls.CheckBox chk_allXX;
    protected global::System.Web.UI.WebControls.CheckBox chk_reads;
    protected global::System.Web.UI.WebControls.CheckBox chk_adds;
    protected global::System.Web.UI.WebControls.CheckBox chk_download;
    protected global::System.Web.UI.WebControls.CheckBox chk_deletes;
    protected global::System.Web.UI.WebControls.CheckBox chk_lend;
    protected global::System.Web.UI.WebControls.CheckBox chk_prints;
    protected global::System.Web.UI.WebControls.CheckBox chk_editOffice;
    protected global::System.Web.UI.WebControls.CheckBox chk_attriUpdates;
    protected global::System.Web.UI.WebControls.CheckBox chk_attAdds;
    protected global::System.Web.UI.WebControls.CheckBox chk_attReads;
    protected global::System.Web.UI.WebControls.CheckBox chk_attDownload;
    protected global::System.Web.UI.WebControls.CheckBox chk_attPrints;
    protected global::System.Web.UI.WebControls.CheckBox chk_attDels;
    protected global::System.Web.UI.WebControls.CheckBox chk_verDownload;
    protected global::System.Web.UI.WebControls.CheckBox chk_verPrints;
    protected global::System.Web.UI.WebControls.CheckBox chk_verAdds;
    protected global::System.Web.UI.WebControls.CheckBox chk_verReads;
    protected global::System.Web.UI.WebControls.CheckBox chk_verDels;
    protected global::System.Web.UI.WebControls.CheckBox chk_relatedAdds;
    protected global::System.Web.UI.WebControls.CheckBox chk_relatedDels;
    protected global::System.Web.UI.WebControls.CheckBox chk_mapAdds;
    protected global::System.Web.UI.WebControls.CheckBox chk_mapDels;
}
