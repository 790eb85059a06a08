using System;
using System.Data.SqlClient;
using System.IO;

/// <summary>
/// 添加类别(folderMgt.aspx?id=上级类别编号),由文件列表的"添加类别"打开:
/// 新类别沿用上级类别的保存方式; 它的文件夹和FTP路径是上级路径下的"/文件夹名称"(commons.getTotalPath逐级相加),
/// 文件夹和FTP目录在此创建; 另设编号规则(fc, intnum: common.getFileno)和默认的审核、批准、发送、借阅、修改、销毁人.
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
        string folder = txt_folder.Text.Trim();
        if (folder == "" || !common.checkProhibitedChar(folder))
        {
            lblState.Text = "请输入文件夹名称(不含特殊字符)！";
            return;
        }
        string fpath = commons.getTotalPath(Request["id"], "folder");
        string ftppath = commons.getTotalPath(Request["id"], "ftp");
        try
        {
            if (fpath != "")
                Directory.CreateDirectory(Server.MapPath(sysftp.addftpTail(fpath) + folder));
            if (ftppath != "")
            {
                // 同creatFtpDir.aspx: 用该FTP根路径登记的账户创建目录
                string root = sysftp.getFtppathRoot(ftppath);
                string user = Convert.ToString(DBHelper.GetScalar("select ftplogin from ftplogin where ftpPath=@root", new SqlParameter("@root", root)));
                string pwd = Convert.ToString(DBHelper.GetScalar("select ftppwd from ftplogin where ftpPath=@root", new SqlParameter("@root", root)));
                sysftp.FtpManager(sysftp.addftpTail(ftppath) + folder, user, pwd, "MakeDirectory", lblState, "");
            }
        }
        catch (Exception ex)
        {
            lblState.Text = "创建错误：" + ex.Message;
            return;
        }
        string fc = txt_fc.Text.Trim();
        DBHelper.ExecuteCommand("insert into vttree (treeName, fatherTreeName, fatherTreeid, orderid, adder, fileAdministrator, saveWay, fPath, ftpPath, " +
            "fc, intnum, checker, approver, sender, lendapprover, updateapprover, delapprover) " +
            "select @treeName, treeName, treeid, 0, @adder, @adder, saveWay, @fPath, @ftpPath, @fc, @intnum, @checker, @approver, @sender, @lend, @update, @del from vttree where treeid=@id",
            new SqlParameter("@treeName", txt_treeName.Text.Trim()),
            new SqlParameter("@adder", Session["loginid"].ToString()),
            new SqlParameter("@fPath", fpath == "" ? "" : "/" + folder),
            new SqlParameter("@ftpPath", ftppath == "" ? "" : "/" + folder),
            new SqlParameter("@fc", fc),
            new SqlParameter("@intnum", txt_intnum.Text.Trim() == "" ? common.getIntnum_fromFrule(fc) : txt_intnum.Text.Trim()),
            new SqlParameter("@checker", dpd_checker.SelectedValue),
            new SqlParameter("@approver", dpd_approver.SelectedValue),
            new SqlParameter("@sender", dpd_sender.SelectedValue),
            new SqlParameter("@lend", dpd_lendapprover.SelectedValue),
            new SqlParameter("@update", dpd_updateapprover.SelectedValue),
            new SqlParameter("@del", dpd_delapprover.SelectedValue),
            new SqlParameter("@id", Request["id"]));
        lblState.Text = "添加成功！";
        Response.Write("<script>opener.parent['homeLeft'].location.reload();</script>");
    }
}
