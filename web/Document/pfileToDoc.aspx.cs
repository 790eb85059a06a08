/*
 * Copies an existing stored file, a row of the pfile table picked by the request's id, into a new
 * document record filed under a category that the user picks in a tree. Page_Load fills the file
 * name and the category tree. Picking a tree node stores its id in Label2 and calls loadData,
 * which fills the reviewers, approvers and file number for that category. Button3_Click1 then
 * checks the form and writes a vtFile row with the file's bytes, a folder copy or an FTP upload,
 * all in one SQL transaction, and afterwards notifies the next person in the workflow. A
 * person-picker panel (menu3, DataList2) builds '>'- or ';'-separated login lists that end up in
 * txt_checker or txt_approver.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;

/// <summary>
///创建文件的部分页面
/// </summary>
public class Document_pfileToDoc : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Head1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    /// <summary>
    /// ScriptManager1 control.
    /// </summary>
    protected global::System.Web.UI.ScriptManager ScriptManager1;

    /// <summary>
    /// Menu1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Menu Menu1;

    /// <summary>
    /// TreeView1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TreeView TreeView1;

    /// <summary>
    /// View1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.View View1;

    /// <summary>
    /// mytext control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText mytext;

    /// <summary>
    /// TextBox9 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TextBox9;

    /// <summary>
    /// chk_fileno control.
    /// </summary>
    protected global::System.Web.UI.WebControls.CheckBox chk_fileno;

    /// <summary>
    /// Radio1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;

    /// <summary>
    /// Radio2 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;

    /// <summary>
    /// Radio3 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Radio3;

    /// <summary>
    /// TextBox12 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TextBox12;

    /// <summary>
    /// txtTreeName control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtTreeName;

    /// <summary>
    /// DropDownList1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList DropDownList1;

    /// <summary>
    /// dpdpeople control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdpeople;

    /// <summary>
    /// dpdfilestate control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdfilestate;

    /// <summary>
    /// TextBox1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TextBox1;

    /// <summary>
    /// txt_checker_name control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_checker_name;

    /// <summary>
    /// btn_checker control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btn_checker;

    /// <summary>
    /// txt_approver_name control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_approver_name;

    /// <summary>
    /// btn_approver control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btn_approver;

    /// <summary>
    /// dpdsend control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdsend;

    /// <summary>
    /// dpdupdate control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdupdate;

    /// <summary>
    /// dpdDel control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdDel;

    /// <summary>
    /// dpdlend control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpdlend;

    /// <summary>
    /// txtkeyword control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtkeyword;

    /// <summary>
    /// txt_note control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_note;

    /// <summary>
    /// lbl_checker control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl_checker;

    /// <summary>
    /// ImageButton3 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.ImageButton ImageButton3;

    /// <summary>
    /// txb_selectedUsers control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txb_selectedUsers;

    /// <summary>
    /// radiob1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.RadioButton radiob1;

    /// <summary>
    /// radiob2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.RadioButton radiob2;

    /// <summary>
    /// txb_checker control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txb_checker;

    /// <summary>
    /// DataList2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DataList DataList2;

    /// <summary>
    /// btn_set control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btn_set;

    /// <summary>
    /// btn_reset control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btn_reset;

    /// <summary>
    /// menu3 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl menu3;

    /// <summary>
    /// Label2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label Label2;

    /// <summary>
    /// txt_checker control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_checker;

    /// <summary>
    /// txt_approver control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_approver;

    /// <summary>
    /// SqlDataSource2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;

    /// <summary>
    /// View2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.View View2;

    /// <summary>
    /// lbl11_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl11_showname;

    /// <summary>
    /// nvarchar_1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_1;

    /// <summary>
    /// txt_nvarchar11 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar11;

    /// <summary>
    /// dpd_11 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_11;

    /// <summary>
    /// nvarchar_11 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_11;

    /// <summary>
    /// lbl22_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl22_showname;

    /// <summary>
    /// nvarchar_2 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_2;

    /// <summary>
    /// txt_nvarchar22 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar22;

    /// <summary>
    /// dpd_22 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_22;

    /// <summary>
    /// nvarchar_22 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_22;

    /// <summary>
    /// lbl33_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl33_showname;

    /// <summary>
    /// nvarchar_3 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_3;

    /// <summary>
    /// txt_nvarchar33 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar33;

    /// <summary>
    /// dpd_33 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_33;

    /// <summary>
    /// nvarchar_33 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_33;

    /// <summary>
    /// lbl44_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl44_showname;

    /// <summary>
    /// nvarchar_4 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_4;

    /// <summary>
    /// txt_nvarchar44 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar44;

    /// <summary>
    /// dpd_44 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_44;

    /// <summary>
    /// nvarchar_44 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_44;

    /// <summary>
    /// lbl55_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl55_showname;

    /// <summary>
    /// nvarchar_5 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_5;

    /// <summary>
    /// dpd_55 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_55;

    /// <summary>
    /// txt_nvarchar55 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar55;

    /// <summary>
    /// nvarchar_55 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_55;

    /// <summary>
    /// lbl66_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl66_showname;

    /// <summary>
    /// nvarchar_6 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_6;

    /// <summary>
    /// dpd_66 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_66;

    /// <summary>
    /// txt_nvarchar66 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar66;

    /// <summary>
    /// nvarchar_66 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_66;

    /// <summary>
    /// lbl77_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl77_showname;

    /// <summary>
    /// nvarchar_7 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_7;

    /// <summary>
    /// dpd_77 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_77;

    /// <summary>
    /// txt_nvarchar77 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar77;

    /// <summary>
    /// nvarchar_77 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_77;

    /// <summary>
    /// lbl88_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbl88_showname;

    /// <summary>
    /// nvarchar_8 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_8;

    /// <summary>
    /// dpd_88 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.DropDownList dpd_88;

    /// <summary>
    /// txt_nvarchar88 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_nvarchar88;

    /// <summary>
    /// nvarchar_88 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nvarchar_88;

    /// <summary>
    /// lbldate1_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbldate1_showname;

    /// <summary>
    /// date_1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl date_1;

    /// <summary>
    /// txtD1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD1;

    /// <summary>
    /// date_11 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl date_11;

    /// <summary>
    /// lbldate2_showname control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lbldate2_showname;

    /// <summary>
    /// date_2 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl date_2;

    /// <summary>
    /// txtD2 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtD2;

    /// <summary>
    /// date_22 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl date_22;

    /// <summary>
    /// View3 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.View View3;

    /// <summary>
    /// MultiView1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.MultiView MultiView1;

    /// <summary>
    /// UpdateProgress1 control.
    /// </summary>
    protected global::System.Web.UI.UpdateProgress UpdateProgress1;

    /// <summary>
    /// lblState control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblState;

    /// <summary>
    /// chk_email control.
    /// </summary>
    protected global::System.Web.UI.WebControls.CheckBox chk_email;

    /// <summary>
    /// Button3 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button Button3;

    /// <summary>
    /// txt_newIntnum control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txt_newIntnum;

    /// <summary>
    /// UpdatePanel1 control.
    /// </summary>
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;

    /// <summary>
    /// form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected int Intnum;
    protected int frule;

    protected string rl = "";
    /// <summary>
    /// Display names of the custom fields nvarchar1..nvarchar8, read from user_adds by loadSelfDef.
    /// A page instance lives for one request, so these hold values only during the first load,
    /// where loadSelfDef runs; on postbacks they are back to "".
    /// </summary>
    protected string nvarchar1 = "";
    protected string nvarchar2 = "";
    protected string nvarchar3 = "";
    protected string nvarchar4 = "";
    protected string nvarchar5 = "";
    protected string nvarchar6 = "";
    protected string nvarchar7 = "";
    protected string nvarchar8 = "";
    /// <summary>
    /// Display names of the two custom date fields. An empty value hides the matching date row in
    /// loadSelfDef.
    /// </summary>
    protected string date1 = "";
    protected string date2 = "";

    /// <summary>
    /// Typed access to the request's profile; it casts Context.Profile to DefaultProfile, so the
    /// cast throws if another profile type is configured.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    /// <summary>
    /// Returns the HttpApplication that is handling the current request context.
    /// </summary>
    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    /// <summary>
    /// Runs on every request. A missing session switches to the second view with an expiry message
    /// and stops, so none of the first-load work runs. On the first load it fills the name fields
    /// and the category tree, then sets up the custom fields.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // No session login means the user must sign in again; MultiView1 index 1 shows the status
        // view instead of the form.
        if (Session["loginid"] == null)
        {
            lblState.Text = "状态提示:您的会话已经过期！";
            MultiView1.ActiveViewIndex = 1;
            return;
        }

        if (!IsPostBack)
        {
            // ASP.NET session keys are case-insensitive, so "loginID" reads the same entry that
            // the check above tested as "loginid".
            string loginid = Session["loginID"].ToString();
            MultiView1.ActiveViewIndex = 0;
            // The request's "id" query value selects the pfile row being copied. Convert.ToInt32
            // throws on a missing or non-numeric id, so the page expects to be opened with a valid
            // id. The stored file name fills both the name box and, as a default, the keyword box.
            mytext.Value = LDBcon.comClassRetStr("select fname from pfile where id="+System.Convert.ToInt32(Request.QueryString["id"].Trim()), "fname");
            txtkeyword.Text = mytext.Value;

            // Resolves the user's role id and lower-cased role name and passes them, with the
            // top-level tree query, to LDBcon.getRead, which fills TreeView1 starting from "K0".
            int roleNum = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + loginid + "'", "RoleID");
            string rolename = LDBcon.comClassRetStr("select rolename from vtrole where  roleid= " + roleNum, "rolename").ToLower();
            string sqlBuild = LDBconTow.getstring_top();
            LDBcon.getRead(TreeView1, sqlBuild, "K0", "", "", roleNum, rolename);

            // Sets the person picker's default separator mode to '>' (radiob1); radiob2 switches
            // it to ';'.
            radiob1.Checked = true;

            // Custom-field labels and inputs are set up only here, on the first load; on later
            // postbacks their state comes back from view state.
            loadSelfDef();
        }
    }

    /// <summary>
    /// 保存文件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Button3_Click1(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            lblState.Text = "状态提示:您的会话已经过期！";
            return;
        }

        string loginid = Session["loginID"].ToString();
        // Label2 holds the tree id set by TreeView1_SelectedNodeChanged; when it is empty, no
        // category has been chosen, and the Convert.ToInt32 of it below would throw.
        if (Label2.Text.Trim() == "")
        {
            lblState.Text = "请选择文件分类！";
            return;
        }
        
        // On a trial build the total file count is checked; over the limit the message is shown
        // and the button disabled, and this click carries on with the remaining checks.
        if (LDBcon.ver_flag == "trial")
        {
            checkFileNum(Label2.Text.Trim());

        }

        if (TextBox9.Text.Trim() == "")
        {
            TextBox9.Focus();
            lblState.Text = "状态提示: 文件编号不能为空！";
            return;
        }
        if (mytext.Value.Trim()=="")
        {
            lblState.Text = "状态提示: 文件名称不能为空！";
            return;
        }
        
        // The file number must be unique across all of vtfile, not only within the chosen
        // category. The check runs on its own connection, before the transaction below starts.
        Boolean filenoexit = checkexitParam("select fileno from vtfile where fileno=@fileno", new SqlParameter("@fileno", TextBox9.Text.Trim()));
        if (filenoexit)
        {
            lblState.Text = "状态提示: 文件编号已存在,请重新输入文件编号！";
            TextBox9.Focus();
            return;
        }

        // The chosen workflow state decides which people are required. Pending review needs a
        // checker, and also an approver unless the asOnfileAfterCheck setting is "true". Pending
        // approval needs an approver. Pending send needs a selected sender in dpdsend.
        if (dpdfilestate.Text.Trim() == "待审核文件")
        {
            if (txt_checker.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择审核人！";
                return;
            }

            if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "asOnfileAfterCheck").ToLower()!= "true" &&
                txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }

        }
        else if (dpdfilestate.Text.Trim() == "待批准文件")
        {
            if (txt_approver.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择批准人！";
                return;
            }

        }
        else  if (dpdfilestate.Text.Trim() == "待发送文件")
        {
            if (dpdsend.Text.Trim() == "")
            {
                lblState.Text = "状态提示: 请选择文件发送人！";
                return;
            }
        }

        // saveway stays "" when no radio button is checked; the final else branch then rolls back
        // without writing anything.
        string saveway = "";
        int treid = System.Convert.ToInt32(Label2.Text.Trim());
        // txt_newIntnum holds the next sequence number produced by common.getFileno when the file
        // number was generated. It is written back to vttree.intnum later, unless manual numbering
        // (chk_fileno) is on.
        string readFilenum = txt_newIntnum.Text.Trim();
        string ftppath = "";
        string folderpath = "";
        // Request["id"] searches the query string, form, cookies and server variables in turn, so
        // it normally gets the same id that Page_Load read from the query string.
        int fileid = System.Convert.ToInt32(Request["id"].ToString().Trim());
        // fpath of the source pfile row, relative to that row's folder root; it is joined to the
        // root below to find the file on disk.
        string frompath = LDBcon.comClassRetStr("select fpath from pfile where id=" + fileid, "fpath").Trim();
        Boolean boolvalue = false;
        // Radio1, Radio2 and Radio3 select database, FTP or folder storage.
        // TreeView1_SelectedNodeChanged presets one of them from the category's saveWay column.
        if (Radio1.Checked)
        {
            saveway = "database";
        }
        else if (Radio2.Checked)
        {
            saveway = "ftp";
            // FTP and folder storage both need a base path configured for the category; an empty
            // path stops the save before any I/O.
            ftppath = commons.getTotalPath(Label2.Text.Trim(), "ftp");
            if (ftppath == "")
            {
                lblState.Text = "该文件类别没有设置ftp路径，文件不能保存在ftp！";
                return;
            }
    
        }
        else if (Radio3.Checked)
        {
            saveway = "folder";
            folderpath = commons.getTotalPath(Label2.Text.Trim(), "folder");
            if (folderpath == "")
            {
                lblState.Text = "该文件类别没有设置文件夹路径，文件不能保存在文件夹中！";
                return ;
            }
        }

        string rid = LDBcon.comClassRetStr("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
        string fext = LDBcon.comClassRetStr("select ftype from pfile where id="+fileid, "ftype");
        // The stored name is the user's name plus the source file's extension, for example
        // "report" and "docx" give "report.docx". insertfiles derives ftype and the default
        // keywords from this name.
        string tabfl = mytext.Value + "." + fext.Trim();
        string FFname="";
        string folder = LDBcon.comClassRetStr("select folderno from pfile where id=" + fileid, "folderno");
        // The folder root of the source file comes from its pfile folderno. cutftpTail is applied
        // to it before the relative fpath is appended, giving the virtual path that Server.MapPath
        // resolves.
        string oldfolderpath = sysftp.cutftpTail(commons.getTotalPath_pfile(folder, "folder")) + frompath;
        string fileTwo = "";

        // A missing source file also disables the save button, since retrying on this page cannot
        // succeed.
        if (!File.Exists(Server.MapPath(oldfolderpath)))
        {
            lblState.Text = "文件不存在，不能创建！";
            Button3.Enabled = false;
            return;
        }
        // The size comes from the pfile bytes column, parsed as a double and truncated to long,
        // for example "2048" gives 2048. The FTP branch replaces it with the actual stream length.
        long leng = (long)System.Convert.ToDouble(LDBcon.comClassRetStr("select bytes from pfile where id=" + fileid, "bytes"));


        // The connection opened here and the transaction begun on it are shared by the vtFile
        // insert, the vttree intnum update and the approval record, so these three commit or roll
        // back together.
        SqlConnection cn = LDBcon.getcon();
        try
        {
            cn.Open();
        }
        catch
        {
            lblState.Text = "状态提示: 数据库连接错误！";
            return;
        }
        SqlCommand dataCommand = null;
        SqlTransaction dataTransaction = cn.BeginTransaction();
        FileStream fs = null;
        // Database storage: insertfiles reads the source file from oldfolderpath and stores its
        // bytes in the fcontents column inside the same transaction. No file is written to disk in
        // this branch.
        if (saveway == "database")
        {
            try
            {
                try
                {
                    // The stored name is passed as both the display name and the ffname, and fpath
                    // is left empty, because the content lives in the database row.
                    this.writeTable(cn, dataTransaction, treid, tabfl, tabfl, "", "database", leng, loginid,oldfolderpath);

                    // The category's running number advances only when a generated number exists
                    // and manual numbering is off, so typing a file number by hand leaves the
                    // sequence unchanged.
                    if (readFilenum != "" && !chk_fileno.Checked)
                    {
                        dataCommand = new SqlCommand("update vttree set intnum=@intnum where treeid=" + treid, cn, dataTransaction);
                        dataCommand.Parameters.AddWithValue("@intnum", readFilenum);
                        dataCommand.ExecuteNonQuery();
                    }


                    // Pending-review and pending-approval files also get an approval record for
                    // the chosen checker or approver, keyed by file number and written in the
                    // transaction. Other states get no record.
                    if (dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_checker.Text.Trim(),
                            "待审", cn, dataTransaction);
                    }
                    else if (dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_approver.Text.Trim(), 
                            "待批", cn, dataTransaction);
                    }
                    dataTransaction.Commit();
                    boolvalue = true;
                    lblState.Text = "状态提示：文件成功创建!";
                    
                }
                catch
                {
                    // Any failure in the insert, the update or the approval record undoes all
                    // three. The exception itself is discarded, and only the generic failure
                    // message is shown.
                    dataTransaction.Rollback();
                    boolvalue = false;
                    lblState.Text = "状态提示：文件创建失败!";
                }
            }
            finally
            {
                // The connection is closed on every path out of this branch, whether it committed
                // or rolled back.
                cn.Close();
            }
        }
        else if (saveway == "folder")
        {
            // Folder storage: common.conFFname builds the on-disk name from the file number,
            // version and stored name. That name must be unique within the category, and the check
            // runs on a separate connection.
            FFname = common.conFFname(TextBox9.Text.Trim(), TextBox12.Text.Trim(), tabfl);

            if (checkexitParam("select id from vtfile where treeid=" + treid + " and ffname=@ffname", new SqlParameter("@ffname", FFname)))
            {
                lblState.Text = "状态提示：此文件夹下的文件名称已存在!";
                // The transaction was begun before the branch, so every early exit from here rolls
                // it back and closes the connection.
                dataTransaction.Rollback();
                cn.Close();
                return;
            }

            // addftpTail is applied to the category's base path before FFname is appended, giving
            // the target path of the copy.
            folderpath = sysftp.addftpTail(folderpath)+ FFname;
            try
            {
                // File.Copy without the overwrite flag throws when the target already exists, and
                // that lands in the catch below as a failure. The copy runs before the database
                // transaction writes anything.
                File.Copy(Server.MapPath(oldfolderpath), Server.MapPath(folderpath));
                
                boolvalue = true;
            }
            catch
            {
                lblState.Text = "状态提示：文件创建失败!";
                boolvalue = false;
            }

            if (!boolvalue)
            {
                dataTransaction.Rollback();
                cn.Close();
                return;
            }
            try
            {
                try
                {
                    // The path stored for folder files is "/" plus the on-disk name, for example
                    // "/F001_report.docx"; it is saved in the fpath column.
                    fileTwo = @"/" + FFname;
                    this.writeTable(cn , dataTransaction , System.Convert.ToInt32(treid), tabfl, FFname, fileTwo.Trim(), "folder", leng, loginid, "");
                       
                    if (readFilenum != "" && !chk_fileno.Checked)
                    {
                        dataCommand = new SqlCommand("update vttree set intnum=@intnum where treeid=" + treid, cn, dataTransaction);
                        dataCommand.Parameters.AddWithValue("@intnum", readFilenum);
                        dataCommand.ExecuteNonQuery();
                    }


                    if (dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_checker.Text.Trim(),
                            "待审", cn , dataTransaction );
                    }
                    else if (dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_approver.Text.Trim(),
                            "待批", cn, dataTransaction );
                    }
                    boolvalue = true;
                    dataTransaction.Commit();
                    lblState.Text = "状态提示：文件成功创建!";


                }
                catch
                {          
                    dataTransaction.Rollback();
                    boolvalue = false;
                    lblState.Text = "状态提示：文件创建失败!";              

                }
            }
            finally
            {
                cn.Close();
            }
        }
        else if (saveway == "ftp")
        {
            // FTP storage follows the same steps as folder storage: build the unique name, check
            // it within the category, transfer the file, then write the rows in the transaction.
            FFname = common.conFFname(TextBox9.Text.Trim(), TextBox12.Text.Trim(), tabfl);

            // This check selects whole rows rather than ids, but, like checkexitParam everywhere
            // else, only the presence of a row matters.
            if (checkexitParam("select * from vtfile where treeid=" + treid + " and ffname=@ffname", new SqlParameter("@ffname", FFname)))
            {
                lblState.Text = "状态提示：此文件夹下的文件名称已存在!";
                dataTransaction.Rollback();
                cn.Close();
                return;
            }
            ftppath = sysftp.addftpTail(ftppath) + FFname;
            fileTwo = @"/" + FFname;
            try
            {
                    // The source is opened for reading and its actual length replaces the size
                    // taken from pfile. The stream is closed on both the success and the failure
                    // path.
                    fs = new FileStream(Server.MapPath(oldfolderpath), FileMode.Open);
                    leng = (long)System.Convert.ToDouble(fs.Length.ToString());
                    // The upload goes through CryptoHelp.uploadfile to the full FTP path built
                    // above, before any database row is written.
                    CryptoHelp.uploadfile(ftppath, fs);
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                boolvalue = true;
            }
            catch
            {
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                lblState.Text = "状态提示：文件创建失败!";
                boolvalue = false;
            }
            if (!boolvalue)
            {
                dataTransaction.Rollback();
                cn.Close();
                return;
            }

            try
            {
                try
                {
                    // The stored ftppath is "/" plus FFname, the same form the folder branch uses.
                    this.writeTable(cn , dataTransaction , treid, tabfl, FFname, fileTwo, "ftp", leng, loginid, "");
                    if (readFilenum != "" && !chk_fileno.Checked)
                    {
                        dataCommand = new SqlCommand("update vttree set intnum=@intnum where treeid=" + treid, cn, dataTransaction);
                        dataCommand.Parameters.AddWithValue("@intnum", readFilenum);
                        dataCommand.ExecuteNonQuery();
                    }


                    if (dpdfilestate.SelectedItem.Text.Trim() == "待审核文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_checker.Text.Trim(),
                            "待审", cn, dataTransaction );
                    }
                    else if (dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")
                    {
                        common.addToApproveFile(TextBox9.Text.Trim(), txt_approver.Text.Trim(),
                            "待批", cn, dataTransaction );
                    }

                    boolvalue = true;
                    dataTransaction.Commit();
                    lblState.Text = "状态提示：文件成功创建!";
                }
                catch
                {
                    dataTransaction.Rollback();
                    boolvalue = false;
                    lblState.Text = "状态提示：文件创建失败!";
                }
            }
            finally
            {
                cn.Close();
            }
        }
        else
        {
            // No storage option was selected: nothing was written, boolvalue stays false and no
            // status message is set.
            dataTransaction.Rollback();
            cn.Close();
        }
        // Notification runs only after a commit. Its errors are swallowed, so a failed message or
        // email never changes the success message already shown.
        if (boolvalue)
        {
            try
            {
                this.sendMsgToChecker(loginid);
            }
            catch { }
            // Disabling the button blocks a second save of the same form; selecting a tree node
            // enables it again.
            Button3.Enabled = false;
        }

    }

    /// <summary>
    /// Returns true when the query yields at least one row. It opens and disposes its own
    /// connection, so it sees only committed data and takes no part in any caller's transaction.
    /// Parameters are attached as given, which lets callers bind user text instead of splicing it
    /// into the SQL.
    /// </summary>
    private bool checkexitParam(string sql, params SqlParameter[] parameters)
    {
        using (SqlConnection con = LDBcon.getcon())
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddRange(parameters);
            con.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                return dr.Read();
            }
        }
    }

    #region 保存文件写数据表
    /// <summary>
    /// Passes its arguments straight to insertfiles; the name parameters FileNameTwo and fpath
    /// become filename2 and ftppath there.
    /// </summary>
    protected void writeTable(SqlConnection con,SqlTransaction dataTransaction , int treid, string filename, string FileNameTwo, string fpath, string saveway, long lgth,string loginid,string frompath)
    {


        this.insertfiles(con, dataTransaction, treid, filename, FileNameTwo, fpath, saveway, lgth, loginid, frompath);

    }

    //插入文件
    protected void insertfiles(SqlConnection con,SqlTransaction dataTransaction , int treid, string filename, string filename2, string ftppath, string sway, long lgth,string loginid,string frompath)
    {
        string sqlStr = "";
        string strValue = "";
        SqlCommand cmd = new SqlCommand();
        cmd.Connection = con;
        cmd.Transaction = dataTransaction;
        cmd.CommandType = CommandType.Text;

        // Fixed placeholders for the 21 columns that every insert writes, in the same order as the
        // column list assigned below.
        strValue = "@loginid,@fileno,@fname,@treeid,@treename,@sector,@people,@checker,@approver,@sender,@lendapprover,@updateapprover,@delapprover,@filestate,@version,@ftype,@bytes,@cdate,@keywords,@note,@ffname";
        cmd.Parameters.AddWithValue("@loginid", loginid);
        cmd.Parameters.AddWithValue("@fileno", TextBox9.Text.Trim());
        cmd.Parameters.AddWithValue("@fname", mytext.Value.Trim());
        cmd.Parameters.AddWithValue("@treeid", treid);
        // The category name is looked up by treeid on a separate LDBcon call, outside the
        // transaction.
        cmd.Parameters.AddWithValue("@treename", LDBcon.comClassRetStr("select treename from vttree where treeid="+treid, "treename"));
        cmd.Parameters.AddWithValue("@sector", DropDownList1.SelectedItem.Text);
        // These values come from the SelectedItem of each dropdown, so each one needs a selected
        // item; loadData adds an empty item to dpdpeople so that one is always present there.
        cmd.Parameters.AddWithValue("@people", dpdpeople.SelectedItem.Value);
        cmd.Parameters.AddWithValue("@checker", txt_checker.Text.Trim());
        cmd.Parameters.AddWithValue("@approver", txt_approver.Text.Trim());
        cmd.Parameters.AddWithValue("@sender", dpdsend.SelectedItem.Value);
        cmd.Parameters.AddWithValue("@lendapprover", dpdlend.SelectedItem.Value);
        cmd.Parameters.AddWithValue("@updateapprover", dpdupdate.SelectedItem.Value);
        cmd.Parameters.AddWithValue("@delapprover", dpdDel.SelectedItem.Value);

        cmd.Parameters.AddWithValue("@filestate", dpdfilestate.SelectedItem.Text);
        cmd.Parameters.AddWithValue("@version", TextBox12.Text.Trim());
        // ftype is taken from the stored file name, for example "report.docx", rather than from
        // the source pfile row.
        cmd.Parameters.AddWithValue("@ftype", common.FileTail(filename));
        cmd.Parameters.AddWithValue("@bytes", lgth);
        // Today's date with the time part zeroed, formatted as a string in the server culture.
        cmd.Parameters.AddWithValue("@cdate", System.DateTime.Now.Date.ToString());
        string fkeyword = "";
        // Blank keywords fall back to the file name without its extension, for example
        // "report.docx" gives "report".
        if (txtkeyword.Text.Trim() == "")
        {
            fkeyword = common.cutFileTail(filename);
        }
        else
        {
            fkeyword = txtkeyword.Text.Trim();
        }
        cmd.Parameters.AddWithValue("@keywords", fkeyword);
        cmd.Parameters.AddWithValue("@note", txt_note.Text.Trim());
        cmd.Parameters.AddWithValue("@ffname", filename2);

        sqlStr = "insert into vtFile (loginid,fileno, FName,Treeid,treename,Sector,People,checker,approver,sender,lendapprover,updateapprover,delapprover,filestate,version,ftype,bytes,cdate,keywords,note,ffname";

        // For each custom text field the free-text box wins over the dropdown, and a slot is left
        // out of the insert when both are empty. For example, with only txt_nvarchar22 and txtD1
        // filled, the statement gains ",nvarchar2,date1" in its columns and ",@nvarchar2,@date1"
        // in its values.
        if (txt_nvarchar11.Text.Trim() != "")
        {
            sqlStr += ",nvarchar1";
            strValue += ",@nvarchar1";
            cmd.Parameters.AddWithValue("@nvarchar1", txt_nvarchar11.Text.Trim());
        }
        else if (dpd_11.Text.Trim() != "")
        {
            sqlStr += ",nvarchar1";
            strValue += ",@nvarchar1";
            cmd.Parameters.AddWithValue("@nvarchar1", dpd_11.Text.Trim());
        }
        if (txt_nvarchar22.Text.Trim() != "")
        {
            sqlStr += ",nvarchar2";
            strValue += ",@nvarchar2";
            cmd.Parameters.AddWithValue("@nvarchar2", txt_nvarchar22.Text.Trim());
        }
        else if (dpd_22.Text.Trim() != "")
        {
            sqlStr += ",nvarchar2";
            strValue += ",@nvarchar2";
            cmd.Parameters.AddWithValue("@nvarchar2", dpd_22.Text.Trim());
        }
        if (txt_nvarchar33.Text.Trim() != "")
        {
            sqlStr += ",nvarchar3";
            strValue += ",@nvarchar3";
            cmd.Parameters.AddWithValue("@nvarchar3", txt_nvarchar33.Text.Trim());
        }
        else if (dpd_33.Text.Trim() != "")
        {
            sqlStr += ",nvarchar3";
            strValue += ",@nvarchar3";
            cmd.Parameters.AddWithValue("@nvarchar3", dpd_33.Text.Trim());
        }
        if (txt_nvarchar44.Text.Trim() != "")
        {
            sqlStr += ",nvarchar4";
            strValue += ",@nvarchar4";
            cmd.Parameters.AddWithValue("@nvarchar4", txt_nvarchar44.Text.Trim());
        }
        else if (dpd_44.Text.Trim() != "")
        {
            sqlStr += ",nvarchar4";
            strValue += ",@nvarchar4";
            cmd.Parameters.AddWithValue("@nvarchar4", dpd_44.Text.Trim());
        }
        if (txt_nvarchar55.Text.Trim() != "")
        {
            sqlStr += ",nvarchar5";
            strValue += ",@nvarchar5";
            cmd.Parameters.AddWithValue("@nvarchar5", txt_nvarchar55.Text.Trim());
        }
        else if (dpd_55.Text.Trim() != "")
        {
            sqlStr += ",nvarchar5";
            strValue += ",@nvarchar5";
            cmd.Parameters.AddWithValue("@nvarchar5", dpd_55.Text.Trim());
        }
        if (txt_nvarchar66.Text.Trim() != "")
        {
            sqlStr += ",nvarchar6";
            strValue += ",@nvarchar6";
            cmd.Parameters.AddWithValue("@nvarchar6", txt_nvarchar66.Text.Trim());
        }
        else if (dpd_66.Text.Trim() != "")
        {
            sqlStr += ",nvarchar6";
            strValue += ",@nvarchar6";
            cmd.Parameters.AddWithValue("@nvarchar6", dpd_66.Text.Trim());
        }
        if (txt_nvarchar77.Text.Trim() != "")
        {
            sqlStr += ",nvarchar7";
            strValue += ",@nvarchar7";
            cmd.Parameters.AddWithValue("@nvarchar7", txt_nvarchar77.Text.Trim());
        }
        else if (dpd_77.Text.Trim() != "")
        {
            sqlStr += ",nvarchar7";
            strValue += ",@nvarchar7";
            cmd.Parameters.AddWithValue("@nvarchar7", dpd_77.Text.Trim());
        }
        if (txt_nvarchar88.Text.Trim() != "")
        {
            sqlStr += ",nvarchar8";
            strValue += ",@nvarchar8";
            cmd.Parameters.AddWithValue("@nvarchar8", txt_nvarchar88.Text.Trim());
        }
        else if (dpd_88.Text.Trim() != "")
        {
            sqlStr += ",nvarchar8";
            strValue += ",@nvarchar8";
            cmd.Parameters.AddWithValue("@nvarchar8", dpd_88.Text.Trim());
        }
        // The date boxes are plain HTML inputs; their text is passed as typed, and the database
        // does the conversion.
        if (txtD1.Value.Trim() != "")
        {
            sqlStr += ",date1";
            strValue += ",@date1";
            cmd.Parameters.AddWithValue("@date1", txtD1.Value.Trim());
        }
        if (txtD2.Value.Trim() != "")
        {
            sqlStr += ",date2";
            strValue += ",@date2";
            cmd.Parameters.AddWithValue("@date2", txtD2.Value.Trim());
        }

        // The save way decides the last columns and closes both lists. Any other sway value leaves
        // CommandText unset and the command is never run, so no row is written.
        if (sway == "database") //存数据库
        {

            // The column list closes with ") values (" and the value list ends with ")", so sqlStr
            // + strValue forms the full statement.
            sqlStr += ",saveway, fcontents) values (";
            strValue += ",@saveway, @fcontents )";
            cmd.Parameters.AddWithValue("@saveway", sway);
            //读文件到字节数组
            FileStream fs = new FileStream(Server.MapPath(frompath), FileMode.Open);


            byte[] documentContents = null;
            // The whole source file is read into memory and bound as an Image parameter; frompath
            // is the virtual path that Button3_Click1 checked exists.
            documentContents = CryptoHelp.getStreamBytes(fs);
            if (fs != null)
            {
                fs.Close();
                fs = null;

            }
            

            cmd.Parameters.Add("@fcontents", SqlDbType.Image).Value = documentContents;
            cmd.CommandText = sqlStr + strValue;
            cmd.ExecuteNonQuery();

        }
        else if (sway == "ftp")//存ftp
        {

            sqlStr += ",ftppath,saveway) values (";
            strValue += ",@ftppath,@saveway)";
            // For FTP and folder files the same relative "/name" value, received as ftppath, goes
            // into ftppath or into fpath.
            cmd.Parameters.AddWithValue("@ftppath", ftppath);
            cmd.Parameters.AddWithValue("@saveway", sway);
            cmd.CommandText = sqlStr + strValue;
            cmd.ExecuteNonQuery();

        }
        else if (sway == "folder")//存文件夹
        {

            sqlStr += ",fpath,saveway) values (";
            strValue += ",@fpath,@saveway)";
            cmd.Parameters.AddWithValue("@fpath", ftppath);
            cmd.Parameters.AddWithValue("@saveway", sway);
            cmd.CommandText = sqlStr + strValue;
            cmd.ExecuteNonQuery();

        }
    }
    #endregion

    //重新编号
    protected void Button1_Click(object sender, EventArgs e)
    {
        reNew();
    }

    /// <summary>
    /// Fills the form for the category in Label2 and is called after each tree selection. It sets
    /// the owner and department, the workflow people stored on the vttree row, the lock settings
    /// and the default state, and generates a fresh file number. Label2 must already hold a numeric
    /// tree id, because it is spliced into the queries.
    /// </summary>
    protected void loadData()
    {

        if (Session["loginID"] == null)
        {
            lblState.Text = "状态提示:您的会话已经过期！";
            return;
        }
        
        string loginid = Session["loginID"].ToString();
        // The current user's display name fills TextBox1.
        TextBox1.Text = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname");

        // Lists the distinct department values from the data dictionary, with the user's own dept
        // passed to dropdownlistBind. The empty item added afterwards gives the list a blank
        // option.
        LDBconTow.dropdownlistBind(DropDownList1, "nameValue", "nameValue",
            LDBcon.comClassRetStr("select dept from vtUser where loginid='" + loginid + "'", "dept"),
            "select distinct nameValue from dataDetails where dataname='部门' ");
        DropDownList1.Items.Add("");

        // One query on the category's row serves every workflow role below; each comClassRetStr
        // call reruns it and reads a different column.
        string sql = "select sender,updateapprover,lendapprover,delapprover,checker,approver from vttree where treeid=" + Label2.Text.Trim();
        // Only users flagged approverYes=1 fill the owner, update, lend and delete dropdowns; the
        // sender list uses every user.
        string sql1 = "select * from vtuser where approverYes=1";
        LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", loginid, sql1);
        dpdpeople.Items.Add("");

        // The checker and approver columns hold login ids, possibly as '>'- or ';'-separated
        // lists; loginToName turns them into the names shown beside them.
        txt_checker.Text = LDBcon.comClassRetStr(sql, "checker");
        txt_approver.Text = LDBcon.comClassRetStr(sql, "approver");
        txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim());
        txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim());
        // When the LockInChecker setting is "true", the picker button is disabled, so the checker
        // stays as the category defines it. The other Lock settings below do the same for their
        // controls.
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInChecker").ToLower() == "true")
        {//锁住审核人

            btn_checker.Enabled = false;
        }
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInEApeople").ToLower() == "true")
        {//锁住批准人

            btn_approver.Enabled = false;

        }

        LDBconTow.dropdownlistBind(dpdsend, "uname", "loginid", LDBcon.comClassRetStr(sql, "sender"), 
            "select  * from vtuser ");
        LDBconTow.dropdownlistBind(dpdupdate, "uname", "loginid", LDBcon.comClassRetStr(sql, "updateapprover"), sql1);

        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInUpdateEApeople").ToLower() == "true")
        {//锁住修改人

            dpdupdate.Enabled = false;
        }

        LDBconTow.dropdownlistBind(dpdlend, "uname", "loginid", LDBcon.comClassRetStr(sql, "lendapprover"), sql1);

        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInLendEApeople").ToLower() == "true")
        {//锁住借阅人

            dpdlend.Enabled = false;


        }

        LDBconTow.dropdownlistBind(dpdDel, "uname", "loginid", LDBcon.comClassRetStr(sql, "delapprover"), sql1);

        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInDelEApeople").ToLower() == "true")
        {//锁住删除人

            dpdDel.Enabled = false;

        }
        // The initial workflow state comes from the defaultFileState setting; Button3_Click1
        // compares the state text with the pending-review, pending-approval and pending-send
        // strings.
        dpdfilestate.Text = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState");
        txtTreeName.Text = LDBcon.comClassRetStr("select treename from vttree where treeid=" + Label2.Text.Trim(), "treename");
        // common.getFileno receives txt_newIntnum along with the user and category; Button3_Click1
        // later reads that box and saves its value to vttree.intnum.
        TextBox9.Text = common.getFileno(loginid, Label2.Text.Trim(), txt_newIntnum);
        
    }
    
    #region 自定义字段

    //加载自定义字段
    protected void loadSelfDef()
    {
        bool isdrop = false;
        string orderstr = "";
        string defstr = "";

        ///载入自定义信息

        nvarchar1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar1'", "show_name");
        nvarchar2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar2'", "show_name");
        nvarchar3 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar3'", "show_name");
        nvarchar4 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar4'", "show_name");
        nvarchar5 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar5'", "show_name");
        nvarchar6 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar6'", "show_name");
        nvarchar7 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar7'", "show_name");
        nvarchar8 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar8'", "show_name");
        date1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date1'", "show_name");
        date2 =LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date2'", "show_name");

        if (nvarchar1 != "")
        {
            this.lbl11_showname.Text = nvarchar1;
            lbl11_showname.Visible = true;

            // checkexit is given a query that matches only when the slot is flagged as a dropdown;
            // it returns a bool that is stored in isdrop.
            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar1' and drop_yes=1");

            if (isdrop)
            {
                txt_nvarchar11.Visible = false;
                dpd_11.Visible = true;

                // Joins the slot's user_adds row to datadetails through datadic_name, so the
                // dropdown lists that dictionary's nameValue entries in orderid order.
                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar1' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
               
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar1'", "default_value"); //载入自定义信息
              
                LDBconTow.dropdownlistBind(dpd_11, "namevalue", "namevalue", defstr, orderstr);

            }
            else
            {
                dpd_11.Visible = false;
                txt_nvarchar11.Visible = true;

            }
        }

        if (nvarchar2 != "")
        {
            this.lbl22_showname.Text = nvarchar2;
            lbl22_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar2' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar22.Visible = false;
                dpd_22.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar2' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
               
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar2'", "default_value"); //载入自定义信息

                LDBconTow.dropdownlistBind(dpd_22, "namevalue", "namevalue", defstr, orderstr);

            }
            else
            {
                dpd_22.Visible = false;
                txt_nvarchar22.Visible = true;

            }

        }
        if (nvarchar3 != "")
        {
            this.lbl33_showname.Text = nvarchar3;
            lbl33_showname.Visible = true;


            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar3' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar33.Visible = false;
                dpd_33.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar3' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
               
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar3'", "default_value"); //载入自定义信息
              
                LDBconTow.dropdownlistBind(dpd_33, "namevalue", "namevalue", defstr, orderstr);


            }
            else
            {
                dpd_33.Visible = false;
                txt_nvarchar33.Visible = true;

            }

        }
        if (nvarchar4 != "")
        {
            this.lbl44_showname.Text = nvarchar4;
            lbl44_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar4' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar44.Visible = false;
                dpd_44.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar4' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
               
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar4'", "default_value"); //载入自定义信息
                
                LDBconTow.dropdownlistBind(dpd_44, "namevalue", "namevalue", defstr, orderstr);


            }
            else
            {
                dpd_44.Visible = false;
                txt_nvarchar44.Visible = true;

            }

        }
        if (nvarchar5 != "")
        {
            this.lbl55_showname.Text = nvarchar5;
            lbl55_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar5' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar55.Visible = false;
                dpd_55.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar5' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar5'", "default_value"); //载入自定义信息

                LDBconTow.dropdownlistBind(dpd_55, "namevalue", "namevalue", defstr, orderstr);

            }
            else
            {
                dpd_55.Visible = false;
                txt_nvarchar55.Visible = true;

            }

        }
        if (nvarchar6 != "")
        {
            this.lbl66_showname.Text = nvarchar6;
            lbl66_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar6' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar66.Visible = false;
                dpd_66.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar6' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar6'", "default_value"); //载入自定义信息

                LDBconTow.dropdownlistBind(dpd_66, "namevalue", "namevalue", defstr, orderstr);
            }
            else
            {
                dpd_66.Visible = false;
                txt_nvarchar66.Visible = true;

            }

        }
        if (nvarchar7 != "")
        {
            this.lbl77_showname.Text = nvarchar7;
            lbl77_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar7' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar77.Visible = false;
                dpd_77.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar7' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar7'", "default_value"); //载入自定义信息
                
                LDBconTow.dropdownlistBind(dpd_77, "namevalue", "namevalue", defstr, orderstr);


            }
            else
            {
                dpd_77.Visible = false;
                txt_nvarchar77.Visible = true;

            }

        }
        if (nvarchar8 != "")
        {
            this.lbl88_showname.Text = nvarchar8;
            lbl88_showname.Visible = true;

            isdrop = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar8' and drop_yes=1");
            if (isdrop)
            {
                txt_nvarchar88.Visible = false;
                dpd_88.Visible = true;

                orderstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar8' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                defstr = LDBcon.comClassRetStr("select default_value from user_adds where vtfile_name='nvarchar8'", "default_value"); //载入自定义信息

                LDBconTow.dropdownlistBind(dpd_88, "namevalue", "namevalue", defstr, orderstr);

            }
            else
            {
                dpd_88.Visible = false;
                txt_nvarchar88.Visible = true;

            }
        }
        // A date slot has no dropdown variant; its display name alone decides whether the date_11
        // or date_22 container is shown.
        if (date1 == "")
        {
            date_11.Visible = false;

        }
        else
        {
            date_11.Visible = true;

            this.lbldate1_showname.Text = date1;
            lbldate1_showname.Visible = true;

        }
        if (date2 == "")
        {
            date_22.Visible = false;
        }
        else
        {
            date_22.Visible = true;

            this.lbldate2_showname.Text = this.date2;
            lbldate2_showname.Visible = true;

        }
    }
    #endregion
    
    /// <summary>
    /// Writes a script block into the response that asks the browser to close the window.
    /// </summary>
    protected void Button4_Click(object sender, EventArgs e)
    {
        Response.Write("<script language:javascript>javascript:window.close();</script>");
    }

    //重新编号
    protected void reNew()
    {
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        
        try
        {
            // Like loadData, this passes txt_newIntnum to getFileno, which keeps the box in step
            // with the number shown in TextBox9.
            TextBox9.Text = common.getFileno(loginid, Label2.Text.Trim(), txt_newIntnum);
            mytext.Value = "";
            txtkeyword.Text = "";
        }
        catch
        {
            lblState.Text = "状态提示: 重新编号失败！";
        }
    }

    //联动部门 人员 selectedchanged事件
    protected void dpdpeople_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (dpdpeople.SelectedItem.Text.Trim() == "")
        {
            return;
        }

        string deptname = LDBcon.comClassRetStr("select dept from vtuser where loginid='" + dpdpeople.SelectedValue + "'", "dept");
        
        for (int i = 0; i < DropDownList1.Items.Count; i++)
        {
            if (DropDownList1.Items[i].Text == deptname)
            {
                // ClearSelection runs first because a DropDownList throws when more than one item
                // is selected at render time.
                DropDownList1.ClearSelection();
                DropDownList1.Items[i].Selected = true;
                break;
            }
        }
    
    }


    //发送消息给审核人
    protected void sendMsgToChecker(string logid)
    {
        //调下面方法 发送
        if (dpdfilestate.SelectedItem.Text.Trim() == "待审核文件") //记录待审
        {
            this.sendMsg(logid, txt_checker.Text.Trim(), "待审核文件");
        }
        else if (dpdfilestate.SelectedItem.Text.Trim() == "待批准文件")//记录待批
        {

            this.sendMsg(logid, txt_approver.Text.Trim(), "待批准文件");

        }
        else if(dpdfilestate.SelectedItem.Text.Trim() == "待发送文件")
        {
            email.sendSystemMsg(dpdsend.SelectedValue.Trim(), logid, "文件发送通知", "文件：" + mytext.Value + "已经创建成功，请您尽快发送。", System.DateTime.Now, 1);
            if (chk_email.Checked)
            {
                common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快发送。", dpdsend.SelectedValue.Trim(), "文件发送通知", Server.MapPath(LDBcon.xmlPath));
            }


        }



    }

    /// <summary>
    /// Handles a category pick: it stores the node's value, the tree id, in Label2 and its text in
    /// txtTreeName, checks the user's "adds" right, presets the storage radio button, then calls
    /// loadData. Label2 is set before the session check, so it holds the new id even when the
    /// session has expired.
    /// </summary>
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        lblState.Text = "";
        Label2.Text = TreeView1.SelectedNode.Value.Trim();
        txtTreeName.Text = TreeView1.SelectedNode.Text.Trim();
        
        if (Session["loginID"] == null)
        {
            lblState.Text = "状态提示:您的会话已经过期！";
            return;
        }
        string loginid = Session["loginID"].ToString();
        
        
        rl = LDBcon.comClassRetStr("select roleid from vtuser where loginid='" + loginid + "'", "roleid");

        
        //添加权限判断
        if (!document.checkFileRight(loginid, System.Convert.ToInt32(Label2.Text.Trim()), "adds"))
        {
            lblState.Text = "您没有该文件类别的文件创建权限!";
            Button3.Enabled = false;
            return;
        }
        else
        {
            Button3.Enabled = true;
        }
    
    
        try
        {

            // The category's saveWay preselects a storage option; database and ftp are compared
            // case-insensitively, folder case-sensitively, and an empty value leaves the radios
            // unchanged.
            string way = LDBcon.comClassRetStr("select saveWay from vttree where treeid=" + Label2.Text.Trim(), "saveWay");

            if (way != "")
            {
                if (way.ToLower() == "database")
                {
                    Radio1.Checked = true;

                }
                else if (way.ToLower() == "ftp")
                {
                    Radio2.Checked = true;
                }
                else if (way == "folder")
                {
                    Radio3.Checked = true;
                }

            }


            // Any exception here or in loadData is swallowed, so a failed load leaves partly
            // filled controls and no status message.
            this.loadData();

        }
        catch
        {

        }

    }

    //menu的单击事件
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        if (System.Convert.ToInt32(e.Item.Value) == 0)
        {
            Menu1.Items[0].ImageUrl = "../images/tabp1-selected.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tabp2.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab2.gif";
            Menu1.Items[2].Text = "";

        }
        else if (System.Convert.ToInt32(e.Item.Value) == 1)
        {
            Menu1.Items[1].ImageUrl = "../images/tabp2-selected.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tabp1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab2.gif";
            Menu1.Items[2].Text = "";


        }
        else if (System.Convert.ToInt32(e.Item.Value) == 2)
        {
            Menu1.Items[2].ImageUrl = "../images/tab2-selected.gif";
            Menu1.Items[2].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tabp1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tabp2.gif";
            Menu1.Items[1].Text = "";

        }
    }

    //联动人员
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ckb = sender as CheckBox;
        if (radiob1.Checked == true)
        {
            //多选
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (ckb.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ">" + ckb.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), ckb.ToolTip.Trim(), '>');
                }
            }
            else
            {
                // With an empty list, a check starts it with the bare id and an uncheck does
                // nothing.
                if (ckb.Checked)
                {
                    txb_selectedUsers.Text = ckb.ToolTip.Trim();
                }
            }
            //显示中文

             txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (radiob2.Checked == true)
        {
            
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (ckb.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ";" + ckb.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), ckb.ToolTip.Trim(), ';');
                }
            }
            else
            {
                if (ckb.Checked)
                {
                    txb_selectedUsers.Text = ckb.ToolTip.Trim();
                }
            }
            //显示中文
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
    }

    //选择人员窗口 确定按钮
    protected void btn_set_Click(object sender, EventArgs e)
    {
        char splitstr = '>';
        if (radiob1.Checked == true)
        {
            splitstr = '>';
        }
        else if (radiob2.Checked == true)
        {
            splitstr = ';';
        }

        //负责任人
        if (lbl_checker.Text == "审核人")
        {
            txt_checker.Text = txb_selectedUsers.Text;
            txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(), splitstr);
        }
        else if (lbl_checker.Text == "批准人")
        {
            txt_approver.Text = txb_selectedUsers.Text;
            txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), splitstr);
        }

        txb_selectedUsers.Text = "";
        txb_checker.Text = "";
        menu3.Visible = false;

    }

    //选择人员窗口 重置按钮
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        txb_checker.Text = "";
        txb_selectedUsers.Text = "";
        CheckBox ckb = null;
        for (int i=0;i< DataList2.Items.Count;i++)
        {
            ckb = (CheckBox)DataList2.Items[i].FindControl("chk_selectUser");
            if (ckb.Checked)
            {
                ckb.Checked = false;
            }
        }
    }

    //选择人员窗口
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {
       
        radiob2.Checked = false;
        //替换  
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace(';', '>');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace(';', '>');
                
        }
    }

    //选择人员窗口
    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        
        radiob1.Checked = false;
        //替换
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace('>', ';');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace('>', ';');

        }
    }

    //选择人员窗口 取消按钮
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        txb_selectedUsers.Text = "";
        //责任人
        txb_checker.Text = "";
        menu3.Visible = false;
    }

    /// <summary>
    /// Opens the picker listing active users (state=1) grouped by department; the "审核人" label makes
    /// btn_set_Click write the result to the checker box.
    /// </summary>
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        string sql = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        
        getlist2(sql);
        lbl_checker.Text = "审核人";
        menu3.Visible = true;
    }

    /// <summary>
    /// Same picker as btn_checker_Click; the "批准人" label routes btn_set_Click to the approver box.
    /// </summary>
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        string sql = "select  loginid, uname,dept from vtUser where state=1 order by dept ";

        getlist2(sql);
        lbl_checker.Text = "批准人";
        menu3.Visible = true;
    }
    
    //选择人员窗口 
    private void getlist2(string sqlstr)
    {

        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;
        DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();
    }

    //发送消息
    protected void sendMsg(string logid,string loginList,string fstate)
    {

        string[] list;
        char splisto = '$';
        if (loginList.Contains(";"))
        {
            splisto = ';';
        }
        else if (loginList.Contains(">"))
        {
            splisto = '>';

        }

        string sendtitle = "";
        string strvalue = "";

        // fstate picks the message title and the action word in the text. Any other state leaves
        // both empty while the messages are still sent.
        if (fstate == "待审核文件")
        {
            sendtitle = "文件审核通知";
            strvalue = "审核";
          
        }
        else if (fstate == "待批准文件")
        {
            sendtitle = "文件批准通知";
            strvalue = "批准";
        }

        // Entries that are empty after trimming are skipped, so a leading or doubled ';' does not
        // produce a message to an empty id.
        if (splisto == ';')
        {
            list = loginList.Split(splisto);
            foreach (string str in list)
            {
                if (str.Trim() != "")
                {
                    email.sendSystemMsg(str.Trim(), logid, sendtitle, "文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", System.DateTime.Now, 1);
                    if (chk_email.Checked)
                    {
                        common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", str.Trim(), sendtitle,Server.MapPath(LDBcon.xmlPath));
                    }
                }
            }
        }
        else if (splisto == '>')
        {
            list = loginList.Split(splisto);
            foreach (string str in list)
            {
                if (str.Trim() != "")
                {
                    if (str.Trim() != "")
                    {
                        email.sendSystemMsg(str.Trim(), logid, sendtitle, "文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", System.DateTime.Now, 1);
                        if (chk_email.Checked)
                        {
                            common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", str.Trim(), sendtitle, Server.MapPath(LDBcon.xmlPath));
                        }
                        break;
                    }
                }
            }
        }
        else
        {
            // No separator: the whole trimmed list is one login id, and an empty list sends
            // nothing.
            if (loginList.Trim() != "")
            {
                email.sendSystemMsg(loginList.Trim(), logid, sendtitle, "文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", System.DateTime.Now, 1);
                if (chk_email.Checked)
                {
                    common.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + strvalue + "。", loginList.Trim(), sendtitle, Server.MapPath(LDBcon.xmlPath));
                }
            }

        }


     }

    //是否重新编号
    protected void chk_fileno_OnCheckedChanged(object sender, EventArgs e)
    {
        if (chk_fileno.Checked)
        {
            TextBox9.Enabled = true;
        }
        else
        {
            TextBox9.Enabled = false;
        }
    }

    //检查否超过的文件数
    protected void checkFileNum(string trid)
    {
        int maxFileNum = LDBcon.comClassRetInt("select count(*) as count from vtfile ", "count");
        if (maxFileNum > 900)
        {
            lblState.Text = "文件数已经超过试用版规定的数目，请首先删除多出文件！";
            Button3.Enabled = false;
        }
    }

    /// <summary>
    /// A non-empty department rebinds the owner dropdown to that department's approverYes users,
    /// with an empty preselection value. Choosing the blank department leaves the list as it is.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        string selDeptText = DropDownList1.Text.Trim();
        if (selDeptText != "")
        {

            //责任人
            string sql = "select * from vtuser where approverYes=1 and dept='" + selDeptText + "' order by dept";
            LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", "", sql);


        }

    }

}
