<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_checkLeaderWords" %>
<html>
<head><title>审批意见</title></head>
<body>
<form id="form1" runat="server">
文件编号：<asp:Label ID="lbl_fileno" runat="server" /> 文件名称：<asp:Label ID="lbl_fname" runat="server" />
<%= str %>
</form>
</body>
</html>
