<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_commonPage" %>
<html>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
