<%@ Page Language="C#" %>
<% if (Session["loginid"] == null) { Response.Redirect("relogin.aspx"); } %>
<html>
<head><title>文档管理</title></head>
<frameset rows="40,*" border="0">
  <frame name="homeTop" src="topMenu.aspx" scrolling="no" />
  <frameset cols="200,*">
    <frame name="homeLeft" src="Document/docListLeft.aspx" />
    <frame name="homeRight" src="SystemManagement/noticeHome.aspx" />
  </frameset>
</frameset>
</html>
