<%@ Page Language="C#" %>
<% if (Session["loginid"] == null) { Response.Redirect("relogin.aspx"); } %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] != null) LDBcon.getftp(ftpTree, "select * from ftp", 1, "creatFtpDir", "homeRight");
    }
</script>
<html>
<body>
<b>系统管理</b><br />
<a href="SystemManagement/UserManagement.aspx" target="homeRight">用户管理</a><br />
<a href="SystemManagement/SettingRole.aspx" target="homeRight">角色管理</a><br />
<a href="SystemManagement/treeRight.aspx" target="homeRight">目录权限</a><br />
<a href="SystemManagement/DataDictionary.aspx" target="homeRight">数据字典</a><br />
<a href="SystemManagement/sendGroup.aspx" target="homeRight">发送组</a><br />
<a href="SystemManagement/userAdds.aspx" target="homeRight">自定义字段</a><br />
<a href="SystemManagement/setFtype.aspx" target="homeRight">文件类型</a><br />
<a href="SystemManagement/filePic.aspx" target="homeRight">文件图标</a><br />
<a href="SystemManagement/sysFtp.aspx" target="homeRight">FTP服务器</a><br />
FTP目录<form runat="server"><asp:TreeView ID="ftpTree" runat="server" /></form>
<a href="SystemManagement/SystemSettings.aspx" target="homeRight">系统设置</a><br />
<a href="SystemManagement/NoticeManagement.aspx" target="homeRight">公告管理</a><br />
<a href="SystemManagement/LogManagement.aspx" target="homeRight">系统日志</a><br />
<a href="SystemManagement/returnFiles.aspx" target="homeRight">发送记录</a><br />
<a href="SystemManagement/returnLentFile.aspx" target="homeRight">借阅记录</a><br />
<a href="SystemManagement/data_backup.aspx" target="homeRight">数据备份</a><br />
<a href="SystemManagement/sysInitial.aspx" target="homeRight">系统初始化</a><br />
<a href="SystemManagement/fileTransfer.aspx?treeid=" target="homeRight">文档转移</a><br />
</body>
</html>
