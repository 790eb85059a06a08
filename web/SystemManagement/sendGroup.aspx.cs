/*
 * Shows the values of one fixed dataDetails entry in a grid, for users who have the sysMgt right
 * or the db_owner role. Once a row is selected, the button adds it through SqlDataSource2.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SystemManagement_sendGroup : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        if (!IsPostBack)
        {
            string loginID = Session["loginID"].ToString();
            string rolename = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginID.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

            if (!document.checkRight(loginID, "vtRole", "sysMgt") && rolename != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }      
            gridBind1();
        }
    }

    protected void gridBind1()
    {
        string sqlstr = "SELECT distinct nameValue,id from dataDetails where dataname='文件发送组别'";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        GridView1.DataBind();
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // Does nothing until a row is selected (SelectedIndex is -1 before then).
        if (GridView1.SelectedIndex >= 0) SqlDataSource2.Insert();
    }


}
