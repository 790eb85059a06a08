<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_msgManagement" %>
<html>
<head><title>邮件</title></head>
<frameset cols="200,*">
  <frame name="homeLeft" src="myMailleft.aspx" />
  <frame name="homeRight" src="receiveMail.aspx" />
</frameset>
</html>
