<%@ Page Language="C#" AutoEventWireup="true" Inherits="myApp_app" %>
<html>
<head><title>我的申请</title></head>
<frameset cols="200,*">
  <frame name="homeLeft" src="appleft.aspx" />
  <frame name="homeRight" src="lentFiles.aspx" />
</frameset>
</html>
