/*
 * Lets a user maintain the value rows in dataDetails that belong to one dictionary entry, whose
 * dataid arrives on the query string. Page_Load turns that id into a name stored in lbl_dname, and
 * every later query filters or inserts on that label's text, so gridBind and all the add, edit and
 * delete handlers depend on it surviving postbacks. A value can optionally map to a value of
 * another dictionary entry through a pair of cascading dropdowns, one pair on the add form and one
 * in the grid's edit row. Successful adds and deletes are logged with the user's name and IP
 * address. Renaming a value of the department or company entry also renames it on matching vtuser
 * rows.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_addDicValue : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            commons.closeWindow();
        }

        if (!Page.IsPostBack)
        {
            // A missing datadid converts to 0 and non-numeric text throws FormatException; because
            // the value is an int, it can be formatted straight into the query below.
            int datadid = Convert.ToInt32(Request.QueryString["datadid"]);
            //取得数据名称
            string sqlstr1 = " select dataname from dataDic where dataid={0}";
            sqlstr1 = string.Format(sqlstr1, datadid);
            // The label's text is kept in view state across postbacks and is the key that gridBind
            // and Button3_Click filter on.
            lbl_dname.Text = LDBcon.comClassRetStr(sqlstr1, "dataname");

            gridBind();

            // Fills the top-level mapping dropdown with every dictionary name, in dataid order.
            LDBconTow.dropdownlistBind2(drop_mapDataName, "dataName", "", "select distinct dataName,dataid from dataDic order by dataid ", 1);            
        }
       
        // These run on every request, including postbacks, so Enter always submits the add button
        // and the cursor returns to the value box.
        TextBox6.Focus();
        Form.DefaultButton = "Button3";
    }

    protected void gridBind()
    {
        // The query is rebuilt on each call from the label text, with single quotes doubled, and
        // rows are sorted by orderid in ascending order.
        string sqlstr = "SELECT [id], [dataname], [nameValue],[orderid],[mapDataName],[mapnameValue] FROM [dataDetails] WHERE ([dataname] ='"+lbl_dname.Text.Trim().Replace("'", "''")+"') order by [orderid] asc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        // The row id key is what GridView1_RowUpdating reads through DataKeys[e.RowIndex].
        GridView1.DataKeyNames = new string[] { "ID" };
        GridView1.DataSource = SqlDataSource1;
        GridView1.DataBind();
    }

    protected void Button3_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;

        }
        string loginid = Session["loginid"].ToString();
        bool retvalue = false;
        int a = 0;
        // The order number is optional: blank, non-numeric or overflowing text leaves a at 0,
        // because the catch is empty. For example, "12" gives 12 and "abc" gives 0.
        if (txtssss.Text.Trim()!="")
        {
            try
            {
                a = Convert.ToInt32(txtssss.Text.Trim());
            }
            catch
            {
            }
            
        }

        // A blank value returns with no message and inserts nothing.
        if (TextBox6.Text.Trim() == "")
        {
            return;
        }

        // If a mapping dictionary is chosen, all five columns are written. Otherwise only name,
        // value and order are inserted, and the mapping columns are left out.
        if (drop_mapDataName.Text.Trim() != "")
        {
            string sql = "insert into dataDetails (dataname,nameValue,orderid,mapDataName,mapNameValue) values ('{0}','{1}',{2},'{3}','{4}')";
            retvalue = LDBcon.executeQryBool(string.Format(sql, lbl_dname.Text.Trim().Replace("'", "''"), TextBox6.Text.Trim().Replace("'", "''"), a, drop_mapDataName.Text.Trim().Replace("'", "''"), drop_mapNameValue.Text.Trim().Replace("'", "''")));
        }
        else
        {
            retvalue =LDBcon.executeQryBool(string.Format("insert into dataDetails (dataname,nameValue,orderid) values ('{0}','{1}',{2})",lbl_dname.Text.Trim().Replace("'", "''"),TextBox6.Text.Trim().Replace("'", "''"),a));

        }
        
        // On failure the handler alerts and returns before logging, rebinding or clearing the
        // form.
        if (!retvalue)
        {
            Response.Write("<script>alert('添加失败！');</script>");
            return;
        }

        string uname;
        uname = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
        
        string ip = Request.ServerVariables["REMOTE_ADDR"];
        BelveTia.insertvtLog(uname, "添加枚举值: " + TextBox6.Text.Trim(), "数据字典操作", System.DateTime.Now, ip);

        // The handler rebinds so the new row appears in orderid position, then clears both inputs
        // for the next entry.
        gridBind();
        txtssss.Text = "";
        TextBox6.Text = "";
        TextBox6.Focus();
    }

    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;

        }
        string loginid = Session["loginid"].ToString();

        // The link's CommandName carries the dataDetails id of its row.
        LinkButton bt = sender as LinkButton;
        string sqlstr2 = "select namevalue from dbo.dataDetails where id=" + bt.CommandName;
        // The value is read before the delete so the log entry can still name the removed value.
        string nameValue = LDBcon.comClassRetStr(sqlstr2, "namevalue");
        bool retvalue = LDBcon.executeQryBool("delete from dataDetails where id=" + bt.CommandName);
        if (!retvalue)
        {
            Response.Write("<script>alert('删除失败！');</script>");
        }
        else
        {
            string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid.Replace("'", "''") + "'", "uname");
            string ip = Request.ServerVariables["REMOTE_ADDR"];
            BelveTia.insertvtLog(uname, "删除枚举值: " + nameValue, "数据字典操作", System.DateTime.Now, ip);
            
            GridView1.DataBind();
            TextBox6.Text = "";
        }

       //绑定,不能删除,否则有时(如果datasourceid的时间戳为零,有可能绑定错误)出现语法错误(字符串没有被分隔符正确地终止。)
        gridBind();
    }

    protected void drop_mapDataName_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Cascades the add form's dropdowns: the second list is refilled with the values of the
        // chosen dictionary name, sorted by orderid.
        string dname = drop_mapDataName.SelectedItem.Text.Trim();

        LDBconTow.dropdownlistBind2(drop_mapNameValue, "nameValue", "", "select  nameValue,orderid from dataDetails where dataName='" + dname.Replace("'", "''") + "' order by orderid", 1);

    }
    protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        // Setting EditIndex alone doesn't change the rendering; the rebind redraws the row in its
        // normal template.
        GridView1.EditIndex = -1;
        gridBind();

    }
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // The rebind renders the chosen row with its edit template, which fires
        // GridView1_RowDataBound to fill that row's dropdowns.
        GridView1.EditIndex = e.NewEditIndex;
        gridBind();
    }
    protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        string old=""; string stry = "";

        System.Data.SqlClient.SqlConnection con = LDBcon.getcon();
        System.Data.SqlClient.SqlCommand updcom = null;
        string strUpdate = "update datadetails set namevalue=@namevalue, orderid=@orderid, mapdataname=@mapdataname,mapnamevalue=@mapnamevalue where id=@id";
        try
        {
            con.Open();
            updcom = new System.Data.SqlClient.SqlCommand(strUpdate, con);
            // The new values are read from the edit template's controls by ID, so those IDs must
            // match the markup.
            updcom.Parameters.Add(new System.Data.SqlClient.SqlParameter("@namevalue", ((TextBox)this.GridView1.Rows[e.RowIndex].FindControl("txt_value")).Text.Trim()));
            stry = ((TextBox)this.GridView1.Rows[e.RowIndex].FindControl("txt_value")).Text.Trim();
            updcom.Parameters.Add(new System.Data.SqlClient.SqlParameter("@orderid", ((TextBox)this.GridView1.Rows[e.RowIndex].FindControl("TextBox1")).Text.Trim()));
            updcom.Parameters.Add(new System.Data.SqlClient.SqlParameter("@mapdataname", ((DropDownList)this.GridView1.Rows[e.RowIndex].FindControl("dropd_gname")).Text.Trim()));
            updcom.Parameters.Add(new System.Data.SqlClient.SqlParameter("@mapnamevalue", ((DropDownList)this.GridView1.Rows[e.RowIndex].FindControl("dropd_gvalues")).Text.Trim()));
            updcom.Parameters.Add(new System.Data.SqlClient.SqlParameter("@id", this.GridView1.DataKeys[e.RowIndex].Values[0].ToString().Trim()));
            // The old value is fetched before the update runs so a changed department or company
            // name can be carried over to vtuser below.
            old = LDBcon.comClassRetStr("select namevalue from datadetails where id=" + this.GridView1.DataKeys[e.RowIndex].Values[0].ToString().Trim(), "namevalue");
            updcom.ExecuteNonQuery();
            updcom.Dispose();
            // EditIndex is reset only after the update runs. If anything throws, the empty catch
            // leaves the row in edit mode with no message.
            this.GridView1.EditIndex = -1;
            gridBind();
            //如果是修改了部门名称,则vtuser中相该的部门名称也要修改
            
            if (lbl_dname.Text.Trim() == "部门" && old != stry)
            {

                // For example, renaming the department value "Sales" to "Support" updates every
                // vtuser row whose dept is "Sales". The old and new values must differ, which is
                // checked above.
                strUpdate = "update vtuser set dept='" + stry.Replace("'", "''") + "' where dept='" + old.Replace("'", "''") + "'";
                LDBcon.executeQry(strUpdate);

            }
            //如果是修改了公司名称,则vtuser中相该的公司名称也要修改
            if (lbl_dname.Text.Trim() == "公司" && old != stry)
            {

                strUpdate = "update vtuser set company='" + stry.Replace("'", "''") + "' where company='" + old.Replace("'", "''") + "'";
                LDBcon.executeQry(strUpdate);

            }

        }
        catch
        {
        }
        finally
        {
            // The connection is closed in finally whether the update succeeded or threw.
            con.Close();
        }
    }
    protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // dropd_gname exists only in the edit template, so this block runs only for the row being
        // edited.
        if ((DropDownList)e.Row.FindControl("dropd_gname") != null)
        {
            // Label1 holds the row's id, which is used to read that row's stored value and
            // mapping.
            Label lb = (Label)e.Row.FindControl("Label1");

            string mapdata = LDBcon.comClassRetStr("select mapdataname from datadetails where id =" + lb.Text.Trim(), "mapdataname");

            string namevalue = LDBcon.comClassRetStr("select namevalue from datadetails where id =" + lb.Text.Trim(), "namevalue");

            string mapvalue = LDBcon.comClassRetStr("select mapnamevalue from datadetails where id =" + lb.Text.Trim(), "mapnamevalue");

            TextBox tb = (TextBox)e.Row.FindControl("txt_value");
            tb.Text = namevalue;

            DropDownList dpd = (DropDownList)e.Row.FindControl("dropd_gname");
            // The dictionary-name list is bound with the stored mapdata preselected.
            LDBconTow.dropdownlistBind2(dpd, "dataName", mapdata, "select distinct dataName,dataid from dataDic order by dataid ", 1);

            // The value list depends on whatever name ended up selected, so it must be bound after
            // the name list.
            string cuse = dpd.Text.Trim();
            DropDownList dpd2 = (DropDownList)e.Row.FindControl("dropd_gvalues");

            LDBconTow.dropdownlistBind2(dpd2, "nameValue", mapvalue, "select  nameValue,orderid from dataDetails where dataName='" + cuse.Replace("'", "''") + "' order by orderid", 1);


        }


    }
    protected void dropd_gname_SelectedIndexChanged(object sender, EventArgs e)
    {
        DropDownList dpd = sender as DropDownList;

        string dname = dpd.SelectedItem.Text.Trim();



        // The sibling dropdown is found through EditIndex, so this handler works only while a row
        // is in edit mode. Its list is refilled with no preselected value.
        DropDownList dpd2 = (DropDownList)this.GridView1.Rows[this.GridView1.EditIndex].FindControl("dropd_gvalues");

        LDBconTow.dropdownlistBind2(dpd2, "nameValue", "", "select  nameValue,orderid from dataDetails where dataName='" + dname.Replace("'", "''") + "' order by orderid", 1);
    }
}
