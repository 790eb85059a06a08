/*
 * Defines a user-defined field in user_adds from a popup. The field is a display name mapped to a
 * vtfile column slot chosen in dpd_zd, optionally tied to a data dictionary list. Choosing 1 in
 * dpd_yes calls loadData, which fills dpd_mj with dictionary names and dpd_mjvalue with the values
 * for the selected name; changing dpd_mj refills the values. btn_save_Click checks that the name
 * and slot are unused, picks a date or string type from the slot, inserts the row, logs the action
 * and reloads the opener.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_add_user_adds : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            lblState.Text = "提示：您的会话已经过期！";
            return;
        }
        string loginid = Session["loginID"].ToString();
        string role_name = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
        // Only users with the sysMgt right or the db_owner role may define fields.
        if (document.checkRight(loginid, "vtRole", "sysMgt") == false && role_name != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        this.Form.DefaultButton = "btn_save";
        this.txt_name.Focus();
    }
    /// <summary>
    /// 数据绑定(必填)
    /// </summary>
    protected void loadData()
    {
        // Any failure while binding is ignored, leaving both lists as they were.
        try
        {
            LDBconTow.dropdownlistBind2(dpd_mj, "dataName", "", "select distinct dataName,dataid from dataDic order by dataid ", 1);
            // The value list is filled from whichever dictionary name is selected after the first
            // binding.
            string strDrop = dpd_mj.SelectedItem.Text.Trim();
            LDBconTow.dropdownlistBind2(dpd_mjvalue, "nameValue", "", "select  nameValue,orderid from dataDetails where dataName='" + strDrop.Replace("'", "''") + "' order by orderid", 1);
        }
        catch
        {
        }
    }
    protected void btn_save_Click(object sender, EventArgs e)
    {
        if (txt_name.Text.Trim() == "")
        {
            this.lblState.Text = "提示：字段名称不能为空！";
            return;
        }
        string mstr;
        mstr = "select * from user_adds where show_name='" + txt_name.Text.Trim().Replace("'", "''") + "'";
        if (LDBcon.checkexit(mstr))
        {
            this.lblState.Text = "  提示：字段名称已经存在！";
            return;
        }
        // Each slot in dpd_zd may back only one field; the lookup treats an empty result as free.
        if (LDBcon.comClassRetStr("select id from user_adds where vtfile_name='"+dpd_zd.SelectedValue.Trim().Replace("'", "''")+"'","id")!="")
        {
            this.lblState.Text = "提示：该字段已经被使用，请选择其它字段！";
            return;
        }
        
        if (Session["loginid"] == null)
        {
            lblState.Text = "提示：你的会话已经过期！";
            return;
        }
        string loginid = Session["loginid"].ToString();
        
        int yes_no = 0;
        // dpd_yes must hold a numeric value. 1 ties the field to a dictionary list; any other
        // value does not.
        yes_no = Convert.ToInt32(dpd_yes.SelectedValue.Trim());
        string dtype="";
        // Only the date1 and date2 slots become date fields. Every other slot is a string field
        // and, when tied to a dictionary, must have a name chosen in dpd_mj.
        if (dpd_zd.SelectedValue.Trim()=="date1" ||dpd_zd.SelectedValue.Trim()=="date2")
        {
            dtype = "日期";
        }
        else
        {
            dtype = "字符";
            if (yes_no == 1 && dpd_mj.SelectedItem.Text.Trim() == "")
            {
                this.lblState.Text = "提示：请选择枚举字段！";
                return;
            }
        }
        
        if (yes_no == 1)
        {
            // With a dictionary, the row also stores the chosen dictionary name and its selected
            // value as the default. For a date slot with dpd_yes at 1, these are stored without
            // the dpd_mj check above.
            mstr = "insert into user_adds ( vtfile_name,show_name,ntype,drop_yes,dataDic_name,default_value,adder,cdate) values ('" 
                + dpd_zd.SelectedValue.Trim().Replace("'", "''") + "','" + txt_name.Text.Trim().Replace("'", "''") + "','" + dtype + "'," + yes_no + ",'" 
                + dpd_mj.Text.Trim().Replace("'", "''") + "','" + dpd_mjvalue.Text.Trim().Replace("'", "''") + "','" + loginid.Replace("'", "''") + "','" + System.DateTime.Now + "')";
        }
        else
        {
            mstr = "insert into user_adds ( vtfile_name,show_name,ntype,drop_yes,adder,cdate) values ('" 
                + dpd_zd.SelectedValue.Trim().Replace("'", "''") + "','" + txt_name.Text.Trim().Replace("'", "''") + "','" + dtype + "'," + yes_no + 
             ",'" + loginid.Replace("'", "''") + "','" + System.DateTime.Now + "')";
        }

        
        bool fb;

        fb = LDBcon.executeQryBool(mstr);
        if (fb == false)
        {
            lblState.Text = "  操作状态：添加失败！";
            return;
        }
        //获得中文姓名
        string username = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
        string hostName = "";
        hostName = Request.ServerVariables["REMOTE_ADDR"];
        BelveTia.insertvtLog(username, "添加字段值: " + txt_name.Text.Trim() + "", "用户自定义字段操作", System.DateTime.Now, hostName);
        // Reloading the opener refreshes the field list that launched this popup. Only the name
        // box is cleared, so the other choices stay for the next field.
        Response.Write("<script>window.opener.location.reload();</script>");
        lblState.Text = "  操作状态：添加成功！";
        lblState.Visible = true;
        this.txt_name.Text = "";
        this.txt_name.Focus();
    }
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        this.txt_name.Text = "";
        this.lblState.Text = "";
        txt_name.Focus();
    }
    protected void dpd_mj_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strDrop = dpd_mj.SelectedItem.Text.Trim();
        LDBconTow.dropdownlistBind2(dpd_mjvalue, "nameValue", "", "select  nameValue,orderid from dataDetails where dataName='" + strDrop.Replace("'", "''") + "' order by orderid", 1);
    }
    protected void dpd_yes_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Selecting 1 loads the dictionary lists for choosing. With other choices the save ignores
        // both lists, because it reads them only when dpd_yes is 1.
        if (dpd_yes.SelectedValue.Trim() == "1")
        {
            this.loadData();
            
        }
        else
        {
            dpd_mj.Text = "";
            dpd_mjvalue.Text = "";
        }
    }
}
