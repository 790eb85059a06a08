/*
 * Lists the files in a folder that has been shared with the signed-in user. On first load, the
 * folder ID from the query string must be all digits and must have a pFolderPower row for the
 * current login; only then is it stored in Label1 and the grid bound. gridBind reads the ID back
 * from Label1, so paging postbacks reuse it without reading the query string again. GetFN returns
 * a folder's name, either for a given ID or for the query-string ID.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

public partial class pfile_myshare : System.Web.UI.Page
{
    protected string loginid = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // An expired session queues a message and redirects; Response.Redirect with one argument
        // ends the request, so the loginid read below only runs when a session exists.
        if (Session["LoginID"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            Response.Redirect("../relogin.aspx");
        }
        loginid = Session["LoginID"].ToString().Trim();

        if (!IsPostBack)
        {
            if (Request.QueryString["id"] == null) return;
            Match m = Regex.Match(Request.QueryString["id"], @"\d{1,}");
            if (!m.Success) return;

            // The first match only needs a digit somewhere, so "a12" passes it; this anchored
            // pattern rejects anything but digits, such as "12x", before the ID is spliced into
            // the SQL below.
            Match ms = Regex.Match(Request.QueryString["id"].ToString().Trim(), @"^\d{1,}$");
            if (!ms.Success) return;
           
            // An empty result means the user has no pFolderPower row for this folder, so Label1
            // stays empty and no grid is bound.
            if (LDBcon.comClassRetStr("select loginid from pFolderPower where folderid=" + Request.QueryString["id"].ToString().Trim() + " and loginid='" + loginid + "'", "loginid") != "")
            {
                Label1.Text = Request.QueryString["id"].ToString().Trim();
                gridBind();

            }

        }

    }

    protected void gridBind()
    {
        // Label1 must already hold the folder ID; the newest files are listed first.
        SqlDataSource1.SelectCommand = "SELECT id, fileno,fname,folderno,ftype,bytes,cdate FROM Pfile WHERE folderno =" + Label1.Text.Trim() + " order by cdate desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        GridView1.DataBind();
    }
    public string GetFN(object o)
    {
        string s = "";
        try
        {
            s = LDBcon.comClassRetStr("select folderName from pFolder where folderid='" + Convert.ToString(o).Replace("'", "''") + "'", "folderName");
        }
        catch
        {
          
            throw;
        }
        return s;
    }

    public string GetFN()
    {
        string s = "";
        try
        {
            s = LDBcon.comClassRetStr("select folderName from pFolder where folderid='" + Request.QueryString["id"].ToString().Trim().Replace("'", "''") + "'", "folderName");
        }
        catch
        {

            throw;
        }
        return s;
    }

    /// <summary>
    /// The query is set in code on each bind, so paging has to call gridBind again after moving
    /// PageIndex.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        gridBind();
    }
}
