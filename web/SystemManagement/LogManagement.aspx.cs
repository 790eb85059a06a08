/*
 * Shows the vtlog system log, newest logid first, twenty rows per page in DataList1. Rows can be
 * deleted singly or by checkbox, and the whole log can be exported through common.toExcel. The
 * current 1-based page number is kept in Label2's text and the page count in Label5. getlist
 * rebuilds the data and pager state from those labels, and every paging or delete handler calls it
 * afterward. Access needs a session login and either the othersMgt right or the db_owner role.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class SystemManagement_LogManagement : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ScriptManager ScriptManager1;
    protected ImageButton ImageButton2;
    protected ImageButton ImageButton3;
    protected CheckBox CheckBox2;
    protected DataList DataList1;
    protected LinkButton LinkButton1;
    protected Label Label1;
    protected Label Label2;
    protected Label Label3;
    protected Label Label4;
    protected Label Label5;
    protected Label Label6;
    protected LinkButton LinkButton2;
    protected Label lbl_to;
    protected DropDownList dpd_Page;
    protected Label lbl_tail;
    protected UpdatePanel UpdatePanel1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The browser confirmation runs before the bulk delete posts back, and cancelling it
        // returns false and stops the postback.
        ImageButton2.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
        String loginID = "";
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        else
        {
            loginID = Session["loginid"].ToString();
        }
        String currRole = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

        if (document.checkRight(loginID, "vtRole", "othersMgt") == false  && currRole != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        if (!Page.IsPostBack)
        {
            // Paging starts at page 1 on the first request; later requests read the number back
            // from Label2.
            Label2.Text = "1";
            getlist();
        }
    }
    /// <summary>
    /// Loads the entire log table and pages it in memory with PagedDataSource, so every call reads
    /// all log rows.
    /// </summary>
    protected void getlist()
    {
        int pageNo = Convert.ToInt32(Label2.Text);

        string sql;
        sql = "select * from  vtlog order by logid desc";

        DataTable dt = LDBconTow.getTbl(sql);
        PagedDataSource pgd = new PagedDataSource();

        pgd.DataSource = dt.DefaultView;
        pgd.AllowPaging = true;
        //定义每页显示条数
        pgd.PageSize = 20;
        // The page count is derived from the row count and page size, so 45 rows at 20 per page
        // gives 3 pages.
        Label5.Text = pgd.PageCount.ToString();
        // CurrentPageIndex is zero-based, so page 1 maps to index 0.
        pgd.CurrentPageIndex = pageNo - 1;

        LinkButton1.Enabled = true;
        LinkButton2.Enabled = true;

        // Previous is disabled on the first page and next on the last, so a single page disables
        // both.
        if (pageNo == 1)
        {
            LinkButton1.Enabled = false;
        }
        if (pageNo == pgd.PageCount)
        {
            LinkButton2.Enabled = false;
        }
        // The page dropdown is filled only while empty, so it keeps the page count from its first
        // fill even after deletions shrink the log.
        if (dpd_Page.Items.Count == 0)
        {
            for (int i = 1; i <= pgd.PageCount; i++)
            {
                dpd_Page.Items.Add(i.ToString());
            }
        }

        DataList1.DataSource = pgd;
        DataList1.DataBind();
    }   
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        // The select-all checkbox copies its state to each row's CheckBox1.
        for (int i = 0; i < DataList1.Items.Count; i += 1)
        {
            ((CheckBox)DataList1.Items[i].FindControl("CheckBox1")).Checked = CheckBox2.Checked; 
        }     
    }
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        // Each row's logid is read from its Label1, and only checked rows are deleted, one
        // statement per row, before the list is rebuilt and select-all is cleared.
        for (int i = 0; i < DataList1.Items.Count; i += 1)
        {
            int id = Convert.ToInt32 (((Label)DataList1.Items[i].FindControl("Label1")).Text);
            CheckBox ck = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
            if (ck.Checked == true)
            {
                String qry = "delete  from vtlog where logid=" + id;
                LDBcon.executeQry(qry);
            }
        }
        getlist();
        CheckBox2.Checked = false ; 

    }
    protected void DataList1_ItemCommand(object source, DataListCommandEventArgs e)
    {
        ImageButton ib_updata = (ImageButton)e.Item.FindControl("ImageButton5");


        // Attaches the delete confirmation to the ImageButton5 of the item that raised the
        // command.
        ib_updata.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
    }
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {

        // Only the exact command name "delete" is handled here.
        if (e.CommandName == "delete")
        {
            Label lbl = (Label)e.Item.FindControl("Label1");
            int userid = Convert.ToInt32(lbl.Text);
            //然后在删除语句中用where限制字段
            String qry = "delete  from vtlog where logid=" + userid;
            LDBcon.executeQry(qry);
            getlist();
            
        }
    }

    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {
        // Header, footer and separator items have no delete button, so only data items and
        // alternating items get the confirmation.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            ImageButton ib_updata = (ImageButton)e.Item.FindControl("ImageButton5");
            ib_updata.Attributes.Add("onclick", "return   confirm('您确认要删除吗?');");
        }
    }
    protected void ImageButton3_Click(object sender, ImageClickEventArgs e)
    {     
        // The export orders by logdate rather than logid and uses the column aliases as sheet
        // headers.
        common.toExcel("select uname as 用户,ip as IP,logcontent as 操作内容,logObject as 所属操作,logdate as 日期  from VTlog order by logdate desc", "系统日志");
}
    /// <summary>
    /// Moves back one page by decrementing Label2, rebuilds the list, then sets the dropdown to the
    /// same page.
    /// </summary>
    protected void ImageButton1_Click(object sender, EventArgs e)
    {
        int pageNo = Convert.ToInt32(Label2.Text);
        if (pageNo > 0)
        {
            Label2.Text = Convert.ToString(pageNo - 1);
        }
        getlist();
        dpd_Page.Text = Label2.Text;
    }
    protected void ImageButton7_Click(object sender, EventArgs e)
    {
        int pageNo = Convert.ToInt32(Label2.Text);
        // The page advances only while it is below the page count held in Label5.
        if (pageNo  < Convert.ToInt32(Label5.Text))
        {
            Label2.Text = Convert.ToString(pageNo + 1);
        }
        getlist();
        dpd_Page.Text = Label2.Text;
    }
    protected void dpd_Page_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Jumps straight to the page number chosen in the dropdown.
        Label2.Text = dpd_Page.SelectedItem.Text;
        getlist();
    }
}
