/*
 * Manages the ftype table, which maps a lowercased file type to an opening method chosen from a
 * drop-down. Page_Load checks access and shows the list, and every handler rebinds the list
 * through getlist afterwards. getlist pages the query result 50 rows at a time, with lblCurrent
 * holding the one-based page number between postbacks and lblTotal the page count.
 * Button1_ServerClick updates the openWay of an existing type or inserts a new one, and the delete
 * command removes a row by the id held in each item's Label2.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_setFtype : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        if (!IsPostBack)
        {
            string loginID = Session["loginID"].ToString();
            #region 权限检查
            string strb_rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            if (!document.checkRight(loginID, "vtRole", "sysMgt") && strb_rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            #endregion

            
            string strq1 = "select  distinct * from ftype  ";
            getlist(strq1);
        }
    }
    
    private void getlist(string sqlstr)
    {
        // lblCurrent is one-based while CurrentPageIndex is zero-based, hence the minus one; e.g.
        // 120 rows give PageCount 3, and page 3 shows rows 101 to 120 with Next disabled.
        int currentPage = Convert.ToInt32(lblCurrent.Text);
        DataTable dt = LDBconTow.getTbl(sqlstr);

        PagedDataSource objPds1 = new PagedDataSource();
        objPds1.DataSource = dt.DefaultView;
        objPds1.AllowPaging = true;
        objPds1.PageSize = 50;

        objPds1.CurrentPageIndex = currentPage - 1;
        lblTotal.Text = objPds1.PageCount.ToString();

        linkbPrev.Enabled = true;
        linkbNext.Enabled = true;
        if (currentPage == 1)
        {
            linkbPrev.Enabled = false;
        }
        if (currentPage == objPds1.PageCount)
        {
            linkbNext.Enabled = false;
        }

        DataList1.DataSource = objPds1;
        DataList1.DataBind();

    }

    protected void linkbNext_Click(object sender, EventArgs e)
    {
        int currentPage = Convert.ToInt32(lblCurrent.Text);
        // Next only advances while below the page count shown in lblTotal, then rebinds.
        if (currentPage < Convert.ToInt32(lblTotal.Text))
        {
            lblCurrent.Text = Convert.ToString(currentPage + 1);
        }
        string strq1 = "select distinct * from ftype ";
        getlist(strq1);
    }


    protected void linkbPrev_Click(object sender, EventArgs e)
    {
        int currentPage = Convert.ToInt32(lblCurrent.Text);
        if (currentPage > 0)
        {
            lblCurrent.Text = Convert.ToString(currentPage - 1);
        }
        string strq1 = "select distinct * from ftype";
        getlist(strq1);
    }

    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        string id = ((Label)e.Item.FindControl("Label2")).Text;
        long idValue;
        // TryParse leaves idValue at 0 when the label text is not a number, so the delete then
        // targets id 0; the value is numeric, so it is concatenated without quoting.
        long.TryParse(id, out idValue);
        string sqlstr = "delete from ftype where id=" + idValue;
        try
        {
            LDBcon.executeQry(sqlstr);
        }
        catch (Exception ex)
        {
            commons.MsgBox(ex.Message);
        }
        string strq1 = "select distinct * from ftype ";
        getlist(strq1);
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        // An empty type entry does nothing, not even a rebind.
        if (Text1.Value.Trim() == "")
        {
            return;
        }
        // The type is trimmed and lowercased for both the lookup and the stored value, so entries
        // differing only in case or surrounding spaces map to the same row.
        string sqlstr = "select id from ftype where ftype='" + Text1.Value.Trim().ToLower().Replace("'", "''") + "'";
        if (LDBcon.checkexit(sqlstr))
        {
            sqlstr = "update ftype set openWay='" + DropDownList1.SelectedItem.Text.Replace("'", "''") + "' where ftype= '" + Text1.Value.Trim().ToLower().Replace("'", "''") + "'";
            try
            {
                LDBcon.executeQry(sqlstr);
            }
            catch
            {
            }
        }
        else
        {
            sqlstr = "insert into ftype ( ftype, openWay) values ('" + Text1.Value.Trim().ToLower().Replace("'", "''") + "','" + DropDownList1.SelectedItem.Text.Replace("'", "''") + "')";
            try
            {
                LDBcon.executeQry(sqlstr);
            }
            catch
            {
            }
        }
        // After saving, the list is ordered newest id first, unlike the other handlers' unordered
        // queries.
        string strq1 = "select distinct * from ftype order by id desc ";
        getlist(strq1);
    }
}
