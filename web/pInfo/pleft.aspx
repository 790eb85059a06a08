<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_pleft" %>
<html>
<body>
<b>个人信息</b><br />
<a href="info.aspx" target="homeRight">个人资料</a><br />
<a href="changePwd.aspx" target="homeRight">修改密码</a><br />
<a href="findPwd.aspx" target="homeRight">密码提示问题</a><br />
<a href="mailBox.aspx" target="homeRight">邮箱设置</a><br />
<a href="sysCtrols.aspx" target="homeRight">系统控件</a><br />
</body>
</html>
