/*
 * Shows the comments posted on a file, identified by its fileno in the id query parameter. On
 * first load it shows the file's name, reveals lbl_state when no comment rows exist, and binds
 * every matching pl_pfile row to Repeater1. GetName maps a loginid to a user name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class pfile_plpfile : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Request["id"] also searches form, cookie and server variables, while the queries below
        // read only Request.QueryString.
        if (Request["id"] == null) return;

        if (!IsPostBack)
        {
            Label1.Text = LDBcon.comClassRetStr("select fname from pfile where fileno='" + Request.QueryString["id"].Trim().Replace("'", "''") + "'","fname");

            string sqlE = "SELECT id FROM [pl_pfile] " +
              "WHERE ([fileno] =" + "'" + Request.QueryString["id"].Trim().Replace("'", "''") + "'" + ")";
            // An empty string back from comClassRetStr is how the page detects that the file has
            // no comments yet.
            if (LDBcon.comClassRetStr(sqlE, "id") == "")
            {
                lbl_state.Visible = true;
            }
            

            gridBind();
        }
        
    }
    public string GetName(string loginid)
    {
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid.ToString().Replace("'", "''") + "'", "uname");

    }

    protected void gridBind()
    {
        // Ordering by id descending lists the most recently inserted comments first.
        string sql = "SELECT * FROM [pl_pfile] " +
              "WHERE ([fileno] =" + "'" + Request.QueryString["id"].Trim().Replace("'", "''") + "'" + ") ORDER BY [id] DESC";
        SqlDataSource1.SelectCommand = sql;
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();

        Repeater1.DataSource = SqlDataSource1;
        Repeater1.DataBind();
    }
    
}
