/*
 * On the first request only, this page shows the document named by the fileno query value and
 * fills a tree for adding related files. It checks the session and the role's relatedAdds right
 * for the document's tree, and without that right it writes a script that closes the window. The
 * tree is filled using the role id and the lowercased role name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Win32;
public partial class Document_addRelated : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                Response.Write("<script>");
                Response.Write(" window.close();");
                Response.Write("</script>");
                return;
            }

            //判断文件权限
            string loginid = Session["loginid"].ToString().Trim();
            
            try
            {
                Label1.Text = HttpUtility.UrlDecode(Request.QueryString["fileno"].Trim());
                Label2.Text = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlStr(Label1.Text.Trim()) + "'", "fname");

                int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlStr(loginid) + "'", "roleid");
                // Here treeid is read as a string and converted, so a non-numeric value makes
                // Convert.ToInt32 throw and the tree loading below is skipped.
                int tid = Convert.ToInt32(LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlStr(Label1.Text.Trim()) + "'", "treeid"));

                //判断相关文件权限
                bool m_Add = LDBcon.comClassRetBool("select relatedAdds from vtfile_power where treeid=" + tid + " and roleid=" + roleid, "relatedAdds");
                if (m_Add == false)
                {
                    commons.MsgBox("您没有相关文件的添加权限 ！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                }

                // 获得当前连接字符串
                string str_top = LDBconTow.getstring_top();
                // The role name is lowercased before it is passed on with the role id to build the
                // tree.
                string roleName = LDBcon.comClassRetStr("select rolename from vtrole where  roleid= " + roleid, "rolename").ToLower();
                //目录有关查阅权限可以改变
                LDBcon.getRelated(TreeView1, str_top,"K0", "", Request.QueryString["fileno"].Trim(),roleid,roleName);
            }
            catch
            {
            }
        }
    }

    protected static string sqlStr(string s)
    {
        // Doubles single quotes for use inside quoted SQL literals, and turns null into an empty
        // string.
        return s == null ? "" : s.Replace("'", "''");
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // Closes the popup by writing a script block into the response.
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");
    }
}
