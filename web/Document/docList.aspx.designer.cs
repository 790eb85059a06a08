public partial class docList
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label Label7;
    protected global::System.Web.UI.WebControls.Label lbl_treeid;
    protected global::System.Web.UI.WebControls.ImageButton img_addfile;
    protected global::System.Web.UI.WebControls.ImageButton img_lotsadd;
    protected global::System.Web.UI.WebControls.ImageButton img_addtree;
    protected global::System.Web.UI.WebControls.ImageButton img_filemove;
    protected global::System.Web.UI.WebControls.ImageButton imgBtn_toexcel;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden output_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden output_sql;
    protected global::System.Web.UI.WebControls.Panel Panel1;
    protected global::System.Web.UI.WebControls.DropDownList dpdKeywords;
    protected global::System.Web.UI.WebControls.TextBox txtKeyword;
    protected global::System.Web.UI.WebControls.RadioButton Radio1;
    protected global::System.Web.UI.WebControls.RadioButton Radio2;
    protected global::System.Web.UI.WebControls.CheckBox Checkbox1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD2;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.WebControls.Label lbl_state;
    protected global::System.Web.UI.WebControls.DataList DataList1;
    protected global::System.Web.UI.WebControls.Label Label9;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label lblCurrent;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::System.Web.UI.WebControls.Label lblTotal;
    protected global::System.Web.UI.WebControls.Label Label6;
    protected global::System.Web.UI.WebControls.LinkButton linkbPrev;
    protected global::System.Web.UI.WebControls.LinkButton linkbNext;
    protected global::System.Web.UI.WebControls.Label lbl_to;
    protected global::System.Web.UI.WebControls.DropDownList dpd_Page;
    protected global::System.Web.UI.WebControls.Label lbl_tail;
}
