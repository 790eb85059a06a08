<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_pinfo" %>
<html>
<head><title>个人信息</title></head>
<frameset cols="200,*">
  <frame name="homeLeft" src="pleft.aspx" />
  <frame name="homeRight" src="info.aspx" />
</frameset>
</html>
