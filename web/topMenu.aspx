<%@ Page Language="C#" %>
<html>
<body style="margin:8px">
<%= Server.HtmlEncode(Convert.ToString(Session["loginid"])) %> |
<a href="mail/myMailleft.aspx" target="homeLeft">邮件</a> |
<a href="pfile/myfileLeft.aspx" target="homeLeft">个人文件</a> |
<a href="Document/docListLeft.aspx" target="homeLeft">文档</a> |
<a href="myWorks/left.aspx" target="homeLeft">我的工作</a> |
<a href="myApp/appleft.aspx" target="homeLeft">我的申请</a> |
<a href="pInfo/pleft.aspx" target="homeLeft">个人信息</a> |
<a href="sysLeft.aspx" target="homeLeft">系统管理</a> |
<a href="relogin.aspx" target="_top">重新登录</a>
</body>
</html>
