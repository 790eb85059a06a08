/*
 * Edits the stored attributes of one file record, identified by the "id" request value, and
 * rewrites the list of users barred from that file. On the first load, showRec fills the labels,
 * drop-downs, extension fields and dates from the vtfile row. getlist binds DataList1 and
 * getFileNorightList then ticks the barred users. Button1_Click checks role permission, builds one
 * UPDATE and rewrites the noRightFile rows in a single transaction. It can also move a temporary
 * file into the configured workflow state and message the next handler. A pop-up picker (menu3,
 * DataList2) collects checker or approver login ids, joined by '>' in sequence mode or ';' in
 * parallel mode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Document_changeDocP : System.Web.UI.Page
{
    //------------------------------
    //    全局变量声明
    //------------------------------
    protected string nvarchar1 = "", nvarchar2 = "", nvarchar3 = "",
        nvarchar4 = "", nvarchar5 = "", nvarchar6 = "",
        nvarchar7 = "", nvarchar8 = "", date1 = "", date2 = "";

    //转义SQL字符串中的单引号
    private static string sqlSafe(string value)
    {
        // Doubles each single quote so the value can sit inside a '...' SQL literal, and turns
        // null into an empty string. For example, O'Neil becomes O''Neil. Every string this page
        // puts into SQL passes through here, except a few values read back from the database.
        return value == null ? "" : value.Replace("'", "''");
    }

    //------------------------------------
    //     页面初始化
    //------------------------------------
    protected void Page_Load(object sender, EventArgs e)
    {

        // Page_Load runs before click handlers, so without this guard every postback would reload
        // the row and overwrite what the user typed before Button1_Click reads the controls.
        if (!IsPostBack)
        {
            // showRec also sets up the state-dependent buttons and the extension fields; if it
            // fails, it disables Button1 instead of throwing.
            showRec();
            string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
            // DataList1 must be bound before getFileNorightList runs, because that method ticks
            // checkboxes by searching DataList1's items; in the reverse order no box would be
            // ticked.
            getlist(sqlstr);
            // The file number, not the id, is the key of noRightFile, so it is looked up here and
            // shown in lbl_fileno.
            string fileno = LDBcon.comClassRetStr("select fileno from vtfile where id='" + sqlSafe(Request["id"].ToString().Trim()) + "'", "fileno");
            lbl_fileno.Text = fileno;
            // Returns the barred users' display names and, as a side effect, ticks their
            // checkboxes in DataList1. Button1_Click later uses this text box only as an empty or
            // non-empty switch.
            txt_userlist.Text = getFileNorightList(fileno);

            // Sequence mode is the picker's default, so chk_selectUser_CheckedChanged joins picked
            // logins with '>' until radiob2 is chosen.
            radiob1.Checked = true;
        }
    }

    //返回忽略当前文件的用户名列表
    protected string getFileNorightList(string fno)
    {
        // Each noRightFile row for the file number is turned into a user name and prepended, so
        // rows for logins a then b give "B;A;", with a trailing separator. Any database error is
        // swallowed and whatever was built so far is returned.
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader dr = null;
        string re = "";
        String strsql = "select forbidLoginid from noRightFile where fileno='" + fno + "'";
        try
        {
            con.Open();
            cmd = new SqlCommand(strsql, con);
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Each row costs one extra query to map forbidLoginid to uname. Prepending puts
                // the last row read first in the string.
                re = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + dr["forbidLoginid"].ToString().Trim() + "'", "uname") + ";" + re;
                // Ticks the DataList1 checkbox whose tooltip equals this login id.
                getListChecked(dr["forbidLoginid"].ToString().Trim());

            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return re;
    }

    //勾选datalist
    protected void getListChecked(string logid)
    {
        CheckBox cb;

        try
        {
            // Scans all items because the login id is stored only in each checkbox's ToolTip.
            // Every matching box is ticked and nothing is ever unticked here. An item without
            // CheckBox1 throws a null-reference error that the empty catch hides, which stops the
            // scan.
            for (int i = 0; i < DataList1.Items.Count; i++)
            {
                cb = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                if (cb.ToolTip == logid)
                {
                    cb.Checked = true;
                }
            }
        }
        catch
        {
        }
    }


    /// 返回忽略当前文件的登录名列表
    /// 文件编号
    protected string getLoginList(string fno)
    {
        // Same query as getFileNorightList but returns raw login ids instead of names, prepended
        // and ';'-terminated. For example, rows x then y give "y;x;". Errors are swallowed and the
        // partial string is returned.
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader dr = null;
        string re = "";
        String strsql = "select forbidloginid from noRightFile where fileno='" + fno + "'";
        try
        {
            con.Open();
            cmd = new SqlCommand(strsql, con);
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                re = dr["forbidloginid"].ToString().Trim() + ";" + re;

            }
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        return re;
    }

    /// 显示文件可漏洞的用户列表
    private void getlist(string sqlstr)
    {

        // The connection string is assigned on every call so the data source uses the same
        // database as LDBcon. The query must return loginid, uname and dept for the DataList1
        // template.
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;


        DataList1.DataSource = SqlDataSource1;
        DataList1.DataBind();

    }



    /// 文件原始数据显示
    protected void showRec()
    {
        // Unlike the select inside the try, opening the connection here happens outside it, so a
        // failure to connect propagates to the caller instead of disabling Button1.
        String strsql = "select *  from vtfile where id='" + sqlSafe(Request["id"].ToString().Trim()) + "'";
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(strsql, con);
            SqlDataReader dr = cmd.ExecuteReader();
            // Only the first matching row is used. If the id matches no row, every control keeps
            // its markup default and Button1 stays enabled.
            if (dr.Read())
            {
                lblfileno.Text = dr["fileno"].ToString();
                lblfname.Text = dr["fname"].ToString();
                lblFbytes.Text = dr["bytes"].ToString();
                // treeid is inserted as a bare number, so this lookup relies on the column being
                // numeric.
                lblTreeName.Text = LDBcon.comClassRetStr("select treename from vttree where treeid=" + dr["treeid"].ToString(), "treeName");
                lblFtype.Text = dr["ftype"].ToString();
                // Each user drop-down is filled with uname as text and loginid as value, and
                // receives the stored login id from the file row as its current value.
                LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", dr["people"].ToString().Trim(), "select  distinct uname,loginid from vtuser ");
                txt_checker.Text = dr["checker"].ToString().Trim();
                txt_approver.Text = dr["approver"].ToString().Trim();
                // The checker and approver fields keep raw login ids, which Button1_Click writes
                // back. The _name boxes show names derived from those ids and are what the
                // workflow checks test.
                txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim());
                txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim());
                LDBconTow.dropdownlistBind(dpdsend, "uname", "loginid", dr["sender"].ToString().Trim(), "select  distinct uname,loginid from vtuser ");
                LDBconTow.dropdownlistBind(dpdupdate, "uname", "loginid", dr["updateapprover"].ToString().Trim(), "select  distinct uname,loginid from vtuser ");
                LDBconTow.dropdownlistBind(dpdlend, "uname", "loginid", dr["lendapprover"].ToString().Trim(), "select  distinct uname,loginid from vtuser ");
                LDBconTow.dropdownlistBind(dpdDel, "uname", "loginid", dr["delapprover"].ToString().Trim(), "select  distinct uname,loginid from vtuser ");

                // Departments come from the dataDetails dictionary entries whose dataname is the
                // department category.
                LDBconTow.dropdownlistBind2(dpdsector, "namevalue", dr["sector"].ToString().Trim(), "select  distinct nameValue from  dataDetails where dataname='部门'", 1);



                // Three cases by stored state. A file pending modification is locked, so Save is
                // disabled with a tooltip. A temporary file may enter the workflow, so the
                // checkbox and both picker buttons are enabled. Any other state disables them and
                // unticks the checkbox, so Button1_Click cannot start the workflow for it.
                if (dr["filestate"].ToString().Trim() == "待修改文件")
                {
                    Button1.Enabled = false;
                    Button1.ToolTip = "文件处于锁定状态，不能修改!";
                }
                else if (dr["filestate"].ToString().Trim() == "临时文件")
                {
                    chk_goCheck.Enabled = true;
                    btn_checker.Enabled = true;
                    btn_approver.Enabled = true;
                }
                else
                {
                    chk_goCheck.Checked = false;

                    chk_goCheck.Enabled = false;
                    btn_checker.Enabled = false;
                    btn_approver.Enabled = false;
                }

                // Button1_Click reads the state from this control rather than the database, so the
                // workflow test depends on what was shown here.
                dpdstate.Text = dr["filestate"].ToString().Trim();
                txt_version.Text = dr["version"].ToString();
                // The creation date is formatted as, for example, 2020-03-07; a null cdate formats
                // to an empty string.
                lblcdate.Text = String.Format("{0:yyyy-MM-dd}", dr["cdate"]);
                txbkeyword.Text = dr["keywords"].ToString();
                txt_note.Text = dr["note"].ToString();
                txt_orderid.Text = dr["orderid"].ToString();

                //----------------------------------
                //     显示扩展属性
                //-----------------------------------
                //@@@@@@@显示一般扩展属性@@@@@@
                nvarchar1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar1'", "show_name");
                // Each of the eight text slots and two date slots gets a display name from
                // user_adds. An empty name means the slot is unused, and the page fields keep
                // these names for the rest of the request.
                nvarchar2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar2'", "show_name");
                nvarchar3 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar3'", "show_name");
                nvarchar4 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar4'", "show_name");
                nvarchar5 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar5'", "show_name");
                nvarchar6 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar6'", "show_name");
                nvarchar7 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar7'", "show_name");
                nvarchar8 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar8'", "show_name");
                date1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date1'", "show_name");
                date2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date2'", "show_name");

                // These three locals are reused by every slot below; each slot overwrites them
                // before reading them.
                bool ifexit = false;
                string curived = "";
                string strq = "";


                // Pattern repeated for slots 1 to 8. With no display name, both the drop-down and
                // the text box are hidden. Otherwise the label shows the name. If user_adds marks
                // the slot drop_yes=1, a drop-down is filled from the datadetails dictionary
                // linked by datadic_name, ordered by orderid, with the stored value passed in. If
                // not, the text box holds the stored value.
                if (nvarchar1 == "")
                {
                    dpd_11.Visible = false;
                    txt_nvarchar11.Visible = false;
                }
                else
                {
                    lbl11_showname.Text = nvarchar1;
                    lbl11_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar1' and drop_yes=1");
                    if (ifexit)
                    {
                        // The hidden text box is left empty here. Button1_Click prefers a
                        // non-empty text box, so this emptiness lets the drop-down value be saved
                        // instead.
                        txt_nvarchar11.Visible = false;
                        dpd_11.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar1' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar1"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_11, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_11.Visible = false;
                        txt_nvarchar11.Text = dr["nvarchar1"].ToString().Trim();
                    }
                }


                // Slot 2 follows the same rule with dpd_22, txt_nvarchar22 and lbl22_showname.
                if (nvarchar2 == "")
                {
                    dpd_22.Visible = false;
                    txt_nvarchar22.Visible = false;
                }
                else
                {
                    lbl22_showname.Text = nvarchar2;
                    lbl22_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar2' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar22.Visible = false;
                        dpd_22.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar2' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar2"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_22, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_22.Visible = false;
                        txt_nvarchar22.Text = dr["nvarchar2"].ToString().Trim();
                    }
                }



                // Slot 3, same rule as slot 1.
                if (nvarchar3 == "")
                {
                    dpd_33.Visible = false;
                    txt_nvarchar33.Visible = false;
                }
                else
                {
                    lbl33_showname.Text = nvarchar3;
                    lbl33_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar3' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar33.Visible = false;
                        dpd_33.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar3' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar3"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_33, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_33.Visible = false;
                        txt_nvarchar33.Text = dr["nvarchar3"].ToString().Trim();
                    }
                }


                // Slot 4, same rule as slot 1.
                if (nvarchar4 == "")
                {
                    dpd_44.Visible = false;
                    txt_nvarchar44.Visible = false;
                }
                else
                {
                    lbl44_showname.Text = nvarchar4;
                    lbl44_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar4' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar44.Visible = false;
                        dpd_44.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar4' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar4"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_44, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_44.Visible = false;
                        txt_nvarchar44.Text = dr["nvarchar4"].ToString().Trim();
                    }
                }


                // Slot 5, same rule as slot 1.
                if (nvarchar5 == "")
                {
                    dpd_55.Visible = false;
                    txt_nvarchar55.Visible = false;
                }
                else
                {
                    lbl55_showname.Text = nvarchar5;
                    lbl55_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar5' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar55.Visible = false;
                        dpd_55.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar5' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar5"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_55, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_55.Visible = false;
                        txt_nvarchar55.Text = dr["nvarchar5"].ToString().Trim();
                    }
                }


                // Slot 6, same rule as slot 1.
                if (nvarchar6 == "")
                {
                    dpd_66.Visible = false;
                    txt_nvarchar66.Visible = false;
                }
                else
                {
                    lbl66_showname.Text = nvarchar6;
                    lbl66_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar6' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar66.Visible = false;
                        dpd_66.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar6' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar6"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_66, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_66.Visible = false;
                        txt_nvarchar66.Text = dr["nvarchar6"].ToString().Trim();
                    }
                }

                // Slot 7, same rule as slot 1.
                if (nvarchar7 == "")
                {
                    dpd_77.Visible = false;
                    txt_nvarchar77.Visible = false;
                }
                else
                {
                    lbl77_showname.Text = nvarchar7;
                    lbl77_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar7' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar77.Visible = false;
                        dpd_77.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar7' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar7"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_77, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_77.Visible = false;
                        txt_nvarchar77.Text = dr["nvarchar7"].ToString().Trim();
                    }
                }

                // Slot 8, same rule as slot 1.
                if (nvarchar8 == "")
                {
                    dpd_88.Visible = false;
                    txt_nvarchar88.Visible = false;
                }
                else
                {
                    lbl88_showname.Text = nvarchar8;
                    lbl88_showname.Visible = true;

                    ifexit = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar8' and drop_yes=1");
                    if (ifexit)
                    {
                        txt_nvarchar88.Visible = false;
                        dpd_88.Visible = true;
                        strq = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar8' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        curived = dr["nvarchar8"].ToString().Trim();//查询数据库中的字段值，该字段必须存在且有值
                        LDBconTow.dropdownlistBind(dpd_88, "nameValue", "nameValue", curived, strq);
                    }
                    else
                    {
                        dpd_88.Visible = false;
                        txt_nvarchar88.Text = dr["nvarchar8"].ToString().Trim();
                    }
                }


                //@@@@@@日期变量转换@@@@@
                if (date1 == "")
                {
                    // A date slot without a display name hides its whole container, not just the
                    // input.
                    date_11.Visible = false;
                }
                else
                {
                    lbldate1_showname.Text = date1;
                    lbldate1_showname.Visible = true;

                    // A blank stored date leaves the input empty. A non-blank one is parsed with
                    // Convert.ToDateTime and shown as yyyy-MM-dd; an unparsable value throws and
                    // lands in the catch below.
                    if (dr["date1"].ToString().Trim() != "")
                    {
                        txtD1.Value = String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(dr["date1"]));
                    }
                }


                if (date2 == "")
                {
                    date_22.Visible = false;
                }
                else
                {
                    lbldate2_showname.Text = date2;
                    lbldate2_showname.Visible = true;

                    if (dr["date2"].ToString().Trim() != "")
                    {
                        txtD2.Value = String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(dr["date2"]));
                    }
                }
            }
            // The reader is closed only on the success path; on an exception the finally block
            // closes the connection.
            dr.Close();
        }
        catch
        {
            // Any error while filling the form disables Save, so a half-filled form cannot be
            // written back over the record.
            Button1.Enabled = false;
        }
        finally
        {
            con.Close();
        }
    }

    /// 确定按钮动作（执行数据表字段值的修改）
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Without a login in session, the handler returns before touching the database and shows
        // no message.
        string loglid = "";
        if (Session["loginid"] != null)
        { loglid = Session["loginid"].ToString(); }
        else { return; }

        //如果选择了走流程选项，则修改文件状态


        string fstate = dpdstate.Text.Trim();
        // The workflow starts only when the shown state is temporary and the user ticked
        // chk_goCheck. The target state is then read from the configuration file's
        // defaultFileState element.
        bool goCheckProcess = false;
        if (fstate == "临时文件" && chk_goCheck.Checked == true)
        {
            goCheckProcess = true;
            fstate = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState").ToLower();
            if (fstate == "待审核文件")
            {
                // A stored checker in the database or a checker name picked on this page is
                // enough; the save is refused with a message only when both are empty. The
                // approver and sender checks below follow the same rule.
                if (LDBcon.comClassRetStr("select checker from vtfile where id='" + sqlSafe(Request["id"].ToString().Trim()) + "'", "checker") == "" && txt_checker_name.Text.Trim() == "")
                {
                    lbl_state.Text = "没有设置文件审核人，不能走流程！";
                    return;
                }
            }
            else if (fstate == "待批准文件")
            {
                if (LDBcon.comClassRetStr("select approver from vtfile where id='" + sqlSafe(Request["id"].ToString().Trim()) + "'", "approver") == "" && txt_approver_name.Text.Trim() == "")
                {
                    lbl_state.Text = "没有设置文件批准人，不能走流程！";
                    return;
                }
            }
            else if (fstate == "待发送文件")
            {
                // For sending, the picked value is taken from dpdsend's text rather than from a
                // name box, since the sender is a single drop-down choice.
                if (LDBcon.comClassRetStr("select sender from vtfile where id='" + sqlSafe(Request["id"].ToString().Trim()) + "'", "sender") == "" && dpdsend.Text.Trim() == "")
                {
                    lbl_state.Text = "没有设置文件发送人，不能走流程！";
                    return;
                }
            }
        }

        string fno = "";

        string checkerlogid = "";
        // fno is needed both for the permission lookup through treeid and for the approval records
        // written later.
        fno = LDBcon.comClassRetStr("select fileno from vtfile where id='" + sqlSafe(Request["id"].ToString()) + "'", "fileno");
        string roleid = LDBcon.comClassRetStr("select roleid from vtUser where loginid='" + sqlSafe(loglid) + "'", "roleid");
        string treeid = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlSafe(fno) + "'", "treeid");
        // roleid and treeid are inserted unquoted, so both must be numeric. The user may edit only
        // when a vtfile_power row with attris=1 exists for their role on the file's tree node.
        string tsql = "select attris from vtfile_power where roleid=" + roleid + " and treeid=" + treeid + " and attris=1";

        //如果没有此操作权限，则返回
        if (!LDBcon.checkexit(tsql))
        {
            // A missing permission ends the handler silently; lbl_state is not updated.
            return;
        }
        //操作员真实姓名
        string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlSafe(loglid) + "'", "uname");

        // The fixed columns are always overwritten from the controls, including drop-downs whose
        // text may be empty. The SET list is finished piece by piece below.
        string strsql =
            "update vtfile set sector='" + sqlSafe(dpdsector.Text)
            + "',people='"
            + sqlSafe(dpdpeople.Text)
            + "',version='"
            + sqlSafe(txt_version.Text.Trim())
            + "',keywords='"
            + sqlSafe(txbkeyword.Text.Trim())
            + "',note='"
            + sqlSafe(txt_note.Text.Trim())
            + "',approver='"
            + sqlSafe(txt_approver.Text.Trim())
            + "',checker='"
            + sqlSafe(txt_checker.Text.Trim())
            + "',sender='"
            + sqlSafe(dpdsend.Text)
            + "',lendapprover='"
            + sqlSafe(dpdlend.Text)
            + "',updateapprover='";

        // filestate is written only when the workflow was started; otherwise the stored state is
        // left unchanged, whatever dpdstate shows.
        if (goCheckProcess)
        {
            strsql += sqlSafe(dpdupdate.Text) + "',filestate='";
            strsql += sqlSafe(fstate) + "',delapprover='";
        }
        else
        {
            strsql += sqlSafe(dpdupdate.Text) + "',delapprover='";
        }
        // orderid is written as a quoted string, so a non-numeric entry reaches the database
        // as-is.
        strsql += sqlSafe(dpdDel.Text) + "',orderid='";
        strsql += sqlSafe(txt_orderid.Text.Trim()) + "'";

        //@@@@@@@@@@@修改扩展属性@@@@@@@@@@@@@
        //优先从文本框中获取属性值
        if (txt_nvarchar11.Text.Trim() != "")
            strsql += ",nvarchar1='" + sqlSafe(txt_nvarchar11.Text.Trim()) + "'";
        else if (dpd_11.Text.Trim() != "")
            strsql += ",nvarchar1='" + sqlSafe(dpd_11.Text.Trim()) + "'";

        // A slot whose text box and drop-down are both empty is left out of the SET list, so
        // clearing a field on the form keeps the old stored value instead of blanking it.
        if (txt_nvarchar22.Text.Trim() != "")
            strsql += ",nvarchar2='" + sqlSafe(txt_nvarchar22.Text.Trim()) + "'";
        else if (dpd_22.Text.Trim() != "")
            strsql += ",nvarchar2='" + sqlSafe(dpd_22.Text.Trim()) + "'";

        // Slot 3 follows the same text-box-first rule.
        if (txt_nvarchar33.Text.Trim() != "")
            strsql += ",nvarchar3='" + sqlSafe(txt_nvarchar33.Text.Trim()) + "'";
        else if (dpd_33.Text.Trim() != "")
            strsql += ",nvarchar3='" + sqlSafe(dpd_33.Text.Trim()) + "'";

        // Slot 4 follows the same text-box-first rule.
        if (txt_nvarchar44.Text.Trim() != "")
            strsql += ",nvarchar4='" + sqlSafe(txt_nvarchar44.Text.Trim()) + "'";
        else if (dpd_44.Text.Trim() != "")
            strsql += ",nvarchar4='" + sqlSafe(dpd_44.Text.Trim()) + "'";

        // Slot 5 follows the same text-box-first rule.
        if (txt_nvarchar55.Text.Trim() != "")
            strsql += ",nvarchar5='" + sqlSafe(txt_nvarchar55.Text.Trim()) + "'";
        else if (dpd_55.Text.Trim() != "")
            strsql += ",nvarchar5='" + sqlSafe(dpd_55.Text.Trim()) + "'";

        // Slot 6 follows the same text-box-first rule.
        if (txt_nvarchar66.Text.Trim() != "")
            strsql += ",nvarchar6='" + sqlSafe(txt_nvarchar66.Text.Trim()) + "'";
        else if (dpd_66.Text.Trim() != "")
            strsql += ",nvarchar6='" + sqlSafe(dpd_66.Text.Trim()) + "'";

        // Slot 7 follows the same text-box-first rule.
        if (txt_nvarchar77.Text.Trim() != "")
            strsql += ",nvarchar7='" + sqlSafe(txt_nvarchar77.Text.Trim()) + "'";
        else if (dpd_77.Text.Trim() != "")
            strsql += ",nvarchar7='" + sqlSafe(dpd_77.Text.Trim()) + "'";

        // Slot 8 follows the same text-box-first rule.
        if (txt_nvarchar88.Text.Trim() != "")
            strsql += ",nvarchar8='" + sqlSafe(txt_nvarchar88.Text.Trim()) + "'";
        else if (dpd_88.Text.Trim() != "")
            strsql += ",nvarchar8='" + sqlSafe(dpd_88.Text.Trim()) + "'";

        //日期变量
        if (txtD1.Value.Trim() != "")
            strsql += ",date1='" + sqlSafe(txtD1.Value.Trim()) + "'";
        // As with the text slots, an emptied date box keeps the stored date. The value is sent as
        // the yyyy-MM-dd text typed or shown in the input.
        if (txtD2.Value.Trim() != "")
            strsql += ",date2='" + sqlSafe(txtD2.Value.Trim()) + "'";


        strsql += " where id='" + sqlSafe(Request["id"].ToString()) + "'";
        // The UPDATE, the approval records and the noRightFile rewrite share one connection and
        // transaction, so a failure in any of them undoes all of them.
        SqlConnection con = LDBcon.getcon();
        SqlTransaction trans = null;
        try
        {
            con.Open();
            //@@@@开启事物@@@@@
            trans = con.BeginTransaction();
            //执行更新属性命令
            LDBcon.executeQry(strsql, con, trans);


            //@@@@添加到文件审核表格@@@@@@
            if (goCheckProcess == true)
            {
                // Review and approval each add an approval record for the picked login list,
                // marked for review or approval, and then message the users. The send state only
                // sends a message, to the login selected in dpdsend.
                if (fstate == "待审核文件")
                {
                    checkerlogid = txt_checker.Text.Trim();
                    common.addToApproveFile(fno, checkerlogid, "待审", con, trans);
                    sendMsgToChecker(loglid, fstate, checkerlogid);
                }
                else if (fstate == "待批准文件")
                {
                    checkerlogid = txt_approver.Text.Trim();
                    common.addToApproveFile(fno, checkerlogid, "待批", con, trans);
                    sendMsgToChecker(loglid, fstate, checkerlogid);
                }
                else if (fstate == "待发送文件")
                {
                    checkerlogid = dpdsend.SelectedValue.Trim();
                    sendMsgToChecker(loglid, fstate, checkerlogid);
                }
            }

            //---------------------------------
            //   根据是否有选择用户来操作非主动阅读用户表格
            //==================================

            if (txt_userlist.Text.Trim() != "")
            {
                // The text box only decides between the two branches; the rows written come from
                // the DataList1 checkboxes. All existing rows for the file number are deleted
                // first, then one row is inserted per ticked box, with the login id taken from its
                // tooltip.
                CheckBox chk = null;
                strsql = "delete from noRightFile where fileno='" + sqlSafe(lblfileno.Text.Trim()) + "'";
                LDBcon.executeQry(strsql, con, trans);
                for (int i = 0; i < DataList1.Items.Count; i++)
                {
                    chk = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                    if (chk.Checked == true)
                    {
                        // The timestamp is concatenated using DateTime's default string form, so
                        // its format follows the server culture.
                        strsql = "insert into noRightFile (fileno, forbidLoginid, adder, cdate) values ('" + sqlSafe(lblfileno.Text.Trim()) + "','" + sqlSafe(chk.ToolTip) + "','" + sqlSafe(loglid) + "','" + System.DateTime.Now + "')";
                        LDBcon.executeQry(strsql, con, trans);
                    }
                }
            }
            else
            {
                // An empty barred-user list removes every restriction row for this file.
                strsql = "delete from noRightFile where fileno='" + sqlSafe(lblfileno.Text.Trim()) + "'";
                LDBcon.executeQry(strsql, con, trans);
            }


            // The commit comes before logging and reloading, so the record and restrictions are
            // saved even if a later step throws into the catch.
            trans.Commit();
            //打印日志
            string ipstr = "";
            ipstr = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(uname, "修改文件记录属性：文件编号： " + fno, "文件属性修改操作", System.DateTime.Now, ipstr);


            // Reloading refreshes the labels from the saved row and re-applies the state rules. A
            // file just moved out of the temporary state now has its workflow controls disabled.
            showRec();

            lbl_state.Text = "操作结果： 文件属性修改成功！";
        }
        catch
        {
            trans.Rollback();
            lbl_state.Text = "操作结果： 文件属性修改失败！";
        }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// Writes a script that sends the opener window to docpage2.aspx for the same id and closes
    /// this window. The id is URL-encoded and any apostrophe is turned into %27 so it cannot end
    /// the JavaScript string literal.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script> opener.document.location='docpage2.aspx?id=" + HttpUtility.UrlEncode(Request["id"].ToString()).Replace("'", "%27") + "' ; window.close();</script>");
    }

    //****************系统菜单设置****************
    //经典系统菜单按钮效果设置
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        // Each menu item's Value is the index of a view in MultiView1, so the values must be 0, 1
        // or 2. The selected tab gets its highlighted image and the other two get plain images,
        // with the text cleared so only the images show.
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        if (Convert.ToInt32(e.Item.Value) == 0)
        {
            Menu1.Items[0].ImageUrl = "../images/tab1-selected.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        if (Convert.ToInt32(e.Item.Value) == 1)
        {
            Menu1.Items[1].ImageUrl = "../images/tab2-selected.gif";
            Menu1.Items[1].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        if (Convert.ToInt32(e.Item.Value) == 2)
        {
            Menu1.Items[2].ImageUrl = "../images/tab3-selected.gif";
            Menu1.Items[2].Text = "";
            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
        }
    }

    /// 处理不能查看本文件的用户名单变化
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        // The checkbox tooltip holds a login id, while txt_userlist holds display names separated
        // by ';'. The two helpers below convert between them.
        CheckBox cb = (CheckBox)sender;
        string ve = txt_userlist.Text.Trim();
        if (cb.Checked)
        {
            // Adds the user's name only if no name in the list already maps to this login.
            ve = checkContains(ve, cb.ToolTip.Trim(), ';');
        }
        else if (!cb.Checked)
        {
            // Removes every name in the list whose login maps to this id.
            ve = removeOneLoginid(ve, cb.ToolTip.Trim(), ';');
        }

        txt_userlist.Text = ve;
    }

    /// 检测母字段中是否包含母字符串
    /// 母字符串（如：zjj;gmm;lmj;psm）
    /// 子字符串(如：zjj)
    /// 分割符号
    /// 处理结果
    protected string checkContains(string mother, string sun, char tag)
    {
        // mother holds names, not logins; each name is mapped back to a login id before comparing
        // with sun. If a match is found the list is returned unchanged; otherwise the new name is
        // prepended. For example, "Ann;Bo" plus Cy's login gives "Cy;Ann;Bo".
        string[] strarry = mother.Split(tag);
        string result = "";
        string tloginid = "";


        // An empty list returns just the name with no separator, so the first pick gives "Cy"
        // rather than "Cy;".
        if (mother.Trim() == "")
        {
            return LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlSafe(sun) + "'", "uname");
        }
        foreach (String str in strarry)
        {
            tloginid = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlSafe(str.Trim()) + "'", "loginid");
            if (sun == tloginid)
            {
                return mother;
            }
        }

        // Costs one query per listed name plus one for the new name.
        result = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sqlSafe(sun) + "'", "uname") + ";" + mother;
        return result;
    }

    /// 删除母字符串中的一个子字符串(子字符串是登录名)
    /// 母字符串
    /// 子字符串
    /// 分割符号
    /// 返回的字符串
    protected string removeOneLoginid(string mother, string sun, char tag)
    {
        // Rebuilds the list, keeping every name whose login differs from sun. Because each kept
        // name is prepended, the order reverses and a trailing separator is added. For example,
        // "Ann;Bo;Cy" with Bo's login removed gives "Cy;Ann;". Empty entries are dropped.
        string[] strarry = mother.Split(tag);
        string result = "";
        string tempStr = "";

        foreach (String str in strarry)
        {
            if (str.Trim() != "")
            {
                tempStr = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlSafe(str.Trim()) + "'", "loginid");
                if (tempStr != sun)
                {
                    result = str + ";" + result;
                }

            }
        }
        return result;
    }

    //------------
    // 选择审核人
    //------------
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        // lbl_checker records which role the picker is filling; btn_set_Click compares it with
        // this exact text to choose the target field.
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "审核人";
        menu3.Visible = true;
    }

    //------------
    // 选择批准人
    //------------
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        // Same user list as for the checker; only the role text differs.
        string sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        getlist2(sqlstr);
        lbl_checker.Text = "批准人";
        menu3.Visible = true;
    }

    /// 显示选择用户的表格数据
    private void getlist2(string sqlstr)
    {

        // Mirrors getlist for the picker grid: the query must return loginid, uname and dept.
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;


        DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();

    }

    //--------------------
    //  关闭选人系统
    //--------------------
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // Closing discards the picker buffers only. txt_checker and txt_approver keep their last
        // set values.
        txb_selectedUsers.Text = "";
        txb_checker.Text = "";
        menu3.Visible = false;
    }

    //------------
    // 选中序列
    //------------
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {

        // The two radio buttons are kept exclusive by hand. Switching to sequence converts
        // existing ';' separators to '>' in both buffers, but only when the name buffer is
        // non-empty.
        radiob2.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace(';', '>');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace(';', '>');
        }
    }

    //----------
    // 选中并列

    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        // Switching to parallel converts '>' separators back to ';' under the same condition.
        radiob1.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace('>', ';');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace('>', ';');
        }
    }

    //-------------
    // 选中人员
    //-------------
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        // The tooltip holds the login id. Ticking appends it with the current mode's separator,
        // for example "u1>u2" in sequence mode. Unticking removes it through common.removeLogin.
        // The name box is then rebuilt from the login buffer.
        CheckBox cb = sender as CheckBox;


        if (radiob1.Checked == true)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (cb.Checked == true)
                {

                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ">" + cb.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), cb.ToolTip.Trim(), '>');
                }
            }
            else
            {
                // With an empty buffer, ticking starts the list with no separator, and unticking
                // does nothing.
                if (cb.Checked == true)
                {
                    txb_selectedUsers.Text = cb.ToolTip.Trim();
                }
            }

            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (radiob2.Checked == true)
        {
            // Parallel mode follows the same steps with ';' as the separator.
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (cb.Checked == true)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ";" + cb.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), cb.ToolTip.Trim(), ';');
                }
            }
            else
            {
                if (cb.Checked == true)
                {
                    txb_selectedUsers.Text = cb.ToolTip.Trim();
                }
            }

            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }


    }

    //-------------
    // 设置审核人
    //-------------
    protected void btn_set_Click(object sender, EventArgs e)
    {
        // The separator defaults to '>' and matches the chosen mode, so names are split the same
        // way the login list was joined.
        char tempchar = '>';
        if (radiob1.Checked == true)
        {
            tempchar = '>';
        }
        else if (radiob2.Checked == true)
        {
            tempchar = ';';
        }

        // The picked login list goes into the raw id field, and its names into the display field
        // that Button1_Click checks before starting the workflow.
        if (lbl_checker.Text == "审核人")
        {
            txt_checker.Text = txb_selectedUsers.Text;
            txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(), tempchar);
        }
        else if (lbl_checker.Text == "批准人")
        {
            txt_approver.Text = txb_selectedUsers.Text;
            txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), tempchar);
        }

        // The buffers are cleared and the picker hidden, but the DataList2 ticks stay until
        // btn_reset_Click or a rebind.
        txb_selectedUsers.Text = "";
        txb_checker.Text = "";

        menu3.Visible = false;
    }

    //-------------
    // 取消设置
    //-------------
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        // Clears both buffers and unticks every picker checkbox, so the next pick starts from an
        // empty list.
        txb_checker.Text = "";
        txb_selectedUsers.Text = "";

        CheckBox cb2 = null;
        for (int i = 0; i < DataList2.Items.Count; i++)
        {
            cb2 = (CheckBox)DataList2.Items[i].FindControl("chk_selectUser");
            if (cb2.Checked == true)
            {
                cb2.Checked = false;
            }
        }
    }

    //-------------------
    //  发送消息给审核人
    //-------------------
    protected void sendMsgToChecker(string logid, string fstate, string loginList)
    {
        // Routes by target state. Review and approval go to sendMsg with the picked login list.
        // For sending, the recipient is taken from dpdsend directly and loginList is not used.
        if (fstate == "待审核文件")
        {
            sendMsg(logid, loginList, "待审核文件");
        }
        else if (fstate == "待批准文件")
        {
            sendMsg(logid, loginList, "待批准文件");
        }
        else if (fstate == "待发送文件")
        {
            email.sendSystemMsg(dpdsend.SelectedValue.Trim(), logid, "文件发送通知", "文件：" + lblfname.Text.Trim() + "已经创建成功，请您尽快发送。", DateTime.Now, 1);
        }
    }

    //-------------
    // 发送内部消息
    //-------------
    protected void sendMsg(string logid, string loginList, string fstate)
    {
        string[] strarry = new string[20];

        //---------------------------
        // 确定分割符号
        //--------------------------- 
        char tag = '$';
        // '$' marks the single-recipient case. If the list has both separators, ';' wins and the
        // whole list is treated as parallel.
        if (loginList.Contains(";"))
        {
            tag = ';';
        }
        else if (loginList.Contains(">"))
        {
            tag = '>';
        }

        //------------------------
        //  确定消息参数
        //-------------------------

        string msgtitle = "";
        string tstr = "";
        // Only the review and approval states set a title and verb; any other state sends messages
        // with empty parts.
        if (fstate == "待审核文件")
        {
            msgtitle = "文件审核通知";
            tstr = "审核";
        }
        else if (fstate == "待批准文件")
        {
            msgtitle = "文件批准通知";
            tstr = "批准";
        }

        //------------------------
        //    发送系统消息
        //-------------------------
        if (tag == ';')
        {
            // In parallel mode every non-empty login gets the message.
            strarry = loginList.Split(tag);
            foreach (string str in strarry)
            {
                if (str.Trim() != "")
                {
                    email.sendSystemMsg(str.Trim(), logid, msgtitle, "文件：" + lblfname.Text.Trim() + "已经创建成功，请您尽快" + tstr + "。", DateTime.Now, 1);
                }
            }
        }
        else if (tag == '>')
        {
            // In sequence mode, the loop stops after messaging the first non-empty login, so only
            // the head of the chain is notified here.
            strarry = loginList.Split(tag);
            foreach (string str in strarry)
            {
                if (str.Trim() != "")
                {
                    if (str.Trim() != "")
                    {
                        email.sendSystemMsg(str.Trim(), logid, msgtitle, "文件：" + lblfname.Text.Trim() + "已经创建成功，请您尽快" + tstr + "。", DateTime.Now, 1);
                    }
                    break;
                }
            }
        }
        else
        {
            // With no separator, the whole trimmed list is treated as one login; an empty list
            // sends nothing.
            if (loginList.Trim() != "")
            {
                email.sendSystemMsg(loginList.Trim(), logid, msgtitle, "文件：" + lblfname.Text.Trim() + "已经创建成功，请您尽快" + tstr + "。", DateTime.Now, 1);
            }
        }

    }
    /// <summary>
    /// Choosing a department refills the people drop-down with only that department's users flagged
    /// approverYes=1, with no value preselected. An empty choice leaves the list unchanged.
    /// </summary>
    protected void dpdsector_SelectedIndexChanged(object sender, EventArgs e)
    {
        string tempdep = dpdsector.Text.Trim();
        if (tempdep != "")
        {
            string tsql = "select * from vtuser where approverYes=1 and dept='" + sqlSafe(tempdep) + "' order by dept";//选取部门负责人
            LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", "", tsql);

        }
    }
}
