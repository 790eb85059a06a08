<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_openDoc" %>
<html>
<head><title>打开文件</title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
