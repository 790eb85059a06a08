<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_myWorks" %>
<html>
<head><title>我的工作</title></head>
<frameset cols="200,*">
  <frame name="homeLeft" src="left.aspx" />
  <frame name="homeRight" src="toCheck.aspx" />
</frameset>
</html>
