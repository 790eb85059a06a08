/*
 * Builds the left-hand navigation page for the logged-in user. On first load it looks up the
 * user's role id and lowercased role name, then fills three tree views with links to the lend,
 * update and delete request pages, which open in the "homeRight" target. A query-string value "a"
 * chooses which accordion pane is open. getApp returns the user's counts of lend, update, destroy
 * and returned-file requests by state, as strings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class myApp_appleft : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no login in session the page returns at once, so no trees are filled and "a" is not
        // applied.
        if (Session["loginID"] == null)
            return;
        // The trees are built only on the first request; postbacks do not rebuild them here.
        if (!this.IsPostBack)
        {
            try
            {
                // Single quotes are doubled so the login id can sit inside the quoted SQL literals
                // below.
                string user = Session["loginid"].ToString().Trim().Replace("'", "''");
              int roleid= LDBcon.comClassRetInt("select roleid from vtUser where loginid='"+user+"'","RoleID");
              string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + user + "' and vtuser.roleid=vtrole.roleid ",
                                 "rolename").ToLower();
            
                 
         
                string connectionString = LDBconTow.getstring_top();
                // All three trees share the connection string, root key "K0", target frame and
                // role; only the tree, the builder method and the target page differ.
                LDBcon.getLend(this.TreeView1, connectionString, "K0", "toLend.aspx", "homeRight", roleid, rolename);//借阅申请
                LDBcon.getRead(this.TreeView2, connectionString, "K0", "updateApp.aspx", "homeRight", roleid, rolename);//修改申请
                LDBcon.getRead(this.TreeView3, connectionString, "K0", "toDel.aspx", "homeRight", roleid, rolename);//删除申请

                  
            }
            catch
            {
            }
        }
        if (Request["a"] != null)
        {
            // This lies outside the try block, so a non-numeric "a" throws from Convert.ToInt32
            // instead of being ignored.
            int a = Convert.ToInt32(Request.QueryString["a"].Trim());
            Accordion1.SelectedIndex = a;
        }

    }
    /// <summary>
    /// apptype selects one fixed count query, each filtered by the session login id. Lend counts
    /// read lentFile rows whose edate is null or later than now. Update and destroy counts read
    /// fileapp by lenderState and state. "unEAnewFile" joins vtfile to toapprovefile on fileno.
    /// </summary>
    protected string getApp(string apptype)
    {
        if (Session["loginID"] == null)
            return "";
        string user = Session["loginID"].ToString().Replace("'", "''");
        string r = "";
        switch (apptype)
        {
            //借阅
            case "lendFile1":
                // DateTime.Now is turned into text in the server's current culture before it is
                // compared with edate.
                r = LDBcon.comClassRetStr("SELECT count(id) as countid from lentFile WHERE  (edate is null or edate >'" + DateTime.Now + "') and (state='待批' ) and lenderId ='" + user + "'", "countid");
                break;
            case "lendFile2":
                r = LDBcon.comClassRetStr("SELECT count(id) as countid  from lentFile where (edate is null or edate >'" + DateTime.Now + "')  and state='同意'  and lenderId='" + user + "'", "countid");
                break;
            case "lendFile3":
                r = LDBcon.comClassRetStr("SELECT count(id) as countid  from lentFile where (edate is null or edate >'" + DateTime.Now + "') and state='不同意'  and lenderId='" + user + "'", "countid");
                break;
            //修改
            case "updateFile1":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and (state='待批' ) and  lenderid='" + user + "'", "countid");
                break;
            case "updateFile2":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and  state='同意' and lenderid='" + user + "'", "countid");
                break;
            case "updateFile3":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and  state='不同意' and lenderid='" + user + "'", "countid");
                break;
            case "updateFile4":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and  state='完成' and lenderid='" + user + "'", "countid");
                break;
            //销毁
            case "delFile1":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='销毁' and (state='待批' ) and lenderid='" + user + "'", "countid");
                break;
            case "delFile2":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where   lenderState='销毁' and state='同意' and lenderid='" + user + "'", "countid");
                break;
            case "delFile3":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where   lenderState='销毁' and state='不同意' and lenderid='" + user + "'", "countid");
                break;
            case "delFile4":
                r = LDBcon.comClassRetStr("select count(id) as countid from fileapp where   lenderState='销毁' and state='完成' and lenderid='" + user + "'", "countid");
                break;
            
            case "unEAnewFile":
                r = LDBcon.comClassRetStr("select count(vtfile.id) as countid from vtfile,toapprovefile where (toapprovefile.state='审核退回 ' or toapprovefile.state='批准退回 ') and vtfile.filestate='审批未通过' and vtfile.loginid='" + user + "' and vtfile.fileno=toapprovefile.fileno ", "countid");
                break;
        }
        // An unmatched apptype leaves r empty, and so does an empty query result; both become "0".
        if (r == "")
            r = "0";
        return r;
    }
}
