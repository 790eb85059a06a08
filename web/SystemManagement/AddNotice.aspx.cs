/*
 * Implements a popup page that adds a new row to the notice table or edits an existing one.
 * Page_Load needs a login in the session, and either document.checkRight passing for othersMgt or
 * the db_owner role. On the first request it fills in the author name and today's dates, and when
 * an ID query parameter is present it switches to edit mode and loads that record through
 * getselect. Button1_Click inserts and Button3_Click updates and logs the change. Both then write
 * script that reloads the opener at NoticeManagement.aspx and closes this window.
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

using FredCK.FCKeditorV2;

public class SystemManagement_AddNotice : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected TextBox TextBox1;
    protected TextBox TextBox2;
    protected HtmlInputText txtD1;
    protected HtmlInputText txtD2;
    protected FCKeditor FCKeditor1;
    protected Label lblstate;
    protected Button Button3;
    protected Button Button1;
    protected Button Button2;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // With no session, the page still renders but shows an expiry message and disables the add
        // button instead of redirecting.
        if (Session["loginID"] == null)
        {
            lblstate.Text = "您的会话已经过期,请重新登录!";
            Button1.Enabled = false;
            return;
        }
        String loginID = Session["loginID"].ToString();
        // The role name is lowercased so that the db_owner comparison below ignores case.
        String currRole = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

        // Access is refused only when both the othersMgt right check fails and the role is not
        // db_owner.
        if (document.checkRight(loginID, "vtRole", "othersMgt") == false && currRole != "db_owner")
        {
            Response.Redirect("../NoAuthority.aspx");
            return;
        }
        // Defaults are set only on the first request, so postbacks keep what the user typed.
        if (!Page.IsPostBack)
        {       
            TextBox2.Text = LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginID.Replace("'", "''") + "'", "uname");

            // Both dates default to today in the server culture's short date format, and getselect
            // overwrites them in edit mode.
            txtD1.Value = DateTime.Now.Date.ToShortDateString();
            txtD2.Value = DateTime.Now.Date.ToShortDateString();

            // With no ID the page is in add mode, showing the insert button and hiding the update
            // button; with an ID the reverse holds and the stored record is loaded.
            if (Request.QueryString["ID"] == null)
            {

                Button1.Visible = true;
                Button2.Visible = true;
                Button3.Visible = false;
            }
            else
            {

                Button1.Visible = false;
                Button2.Visible = true;
                Button3.Visible = true;
                getselect();
            }
        }
        TextBox1.Focus();
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }

        // Title and content must be non-blank after trimming, while the dates are not checked
        // here.
        if (TextBox1.Text.Trim() == "")
        {
            lblstate.Text = "公告标题不能为空!";
            TextBox1.Focus();
            return;
        }
        if (FCKeditor1.Value.Trim() == "")
        {
            lblstate.Text = "公告内容不能为空!";
            return;
        }

        // Every value has its single quotes doubled before being placed inside a SQL string
        // literal, so it's becomes it''s.
        string qry = "insert into notice (theme, person, cdate, edate, contents) values ('" +
            TextBox1.Text.Trim().Replace("'", "''") + "','" + TextBox2.Text.Trim().Replace("'", "''") + "','" + txtD1.Value.Replace("'", "''") + "','" + txtD2.Value.Replace("'", "''") + "','" + FCKeditor1.Value.Trim().Replace("'", "''") + "')";

        LDBcon.executeQry(qry);
        // The reload and close happen through script written into the response, not through a
        // server redirect.
        Response.Write("<script>");
        Response.Write("opener.document.location='NoticeManagement.aspx';");
        Response.Write("window.close();");
        Response.Write("</script>");         
    }
    
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script language:javascript>javascript:window.close();</script>");
   
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        // Unlike Button1_Click, a missing session here leads to relogin.aspx.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginID = Session["loginid"].ToString();
        // udate is stamped with today's date. The ID goes through Convert.ToInt32, so a missing
        // parameter becomes 0 and non-numeric text throws FormatException.
        string qry = "update notice set theme='" + TextBox1.Text.Trim().Replace("'", "''") + "',person='" + TextBox2.Text.Trim().Replace("'", "''") + "',CDate='" + txtD1.Value.Replace("'", "''") +
            "',edate='" + txtD2.Value.Replace("'", "''") + "',udate='" + DateTime.Now.Date.ToShortDateString() + "', contents='" + FCKeditor1.Value.Trim().Replace("'", "''") + "'"
            +"  where id=" + Convert.ToInt32(Request.QueryString["ID"]);
        LDBcon.executeQry(qry);
        // The display name is looked up so the log entry records uname rather than the login ID.
        string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginID.Replace("'", "''") + "'", "uname");

        string ip = "";
        ip = Request.ServerVariables["REMOTE_ADDR"];
        BelveTia.insertvtLog(uname, "更新记录", "公告管理操作", DateTime.Now, ip);   
        Response.Write("<script>");
        Response.Write("opener.document.location='NoticeManagement.aspx';");
        Response.Write("window.close();");
        Response.Write("</script>");
    
    }
    /// <summary>
    /// Copies the notice whose id equals the ID parameter into the form. If no row matches, the
    /// defaults from Page_Load remain; if several match, the last one read wins.
    /// </summary>
    protected void getselect()
    {

        string strSql = "select * from notice where id=" + Convert.ToInt32(Request.QueryString["ID"]);
        System.Data.SqlClient.SqlConnection myConn = LDBcon.getcon();
        myConn.Open();
        System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(strSql, myConn);
        myCommand.CommandType = System.Data.CommandType.Text;
        System.Data.SqlClient.SqlDataReader dr = myCommand.ExecuteReader();
        while (dr.Read())
        {
            TextBox1.Text = dr["theme"].ToString().Trim();
            TextBox2.Text = dr["person"].ToString().Trim();
            FCKeditor1.Value = dr["contents"].ToString().Trim();
            // Stored dates are reformatted to the same short date form used for the defaults.
            txtD1.Value = Convert.ToDateTime(dr["cdate"]).ToShortDateString();
            txtD2.Value = Convert.ToDateTime(dr["edate"]).ToShortDateString();
        }
        // The reader is closed before its connection.
        dr.Close();
        myConn.Close();
    }
    protected void Button4_Click(object sender, EventArgs e)
    {

    }
}
