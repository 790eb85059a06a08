using System;
using System.Data.SqlClient;

/// <summary>
/// 添加类别(folderMgt.aspx?id=上级类别编号),由文件列表的"添加类别"打开:
/// 新类别沿用上级类别的保存方式和保存路径.
/// </summary>
public partial class SystemManagement_folderMgt : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
            Response.Redirect("../relogin.aspx");
    }

    protected void btn_save_Click(object sender, EventArgs e)
    {
        DBHelper.ExecuteCommand("insert into vttree (treeName, fatherTreeName, fatherTreeid, orderid, adder, fileAdministrator, saveWay, fPath, ftpPath) " +
            "select @treeName, treeName, treeid, 0, @adder, @adder, saveWay, fPath, ftpPath from vttree where treeid=@id",
            new SqlParameter("@treeName", txt_treeName.Text.Trim()),
            new SqlParameter("@adder", Session["loginid"].ToString()),
            new SqlParameter("@id", Request["id"]));
        lblState.Text = "添加成功！";
        Response.Write("<script>opener.parent['homeLeft'].location.reload();</script>");
    }
}
