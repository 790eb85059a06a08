<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_OperationDocuments" %>
<html>
<head><title>文件类别</title></head>
<body>
<form id="form1" runat="server">
<a href="docList.aspx" target="homeRight">最新文件</a>
<asp:TreeView ID="TreeView1" runat="server" />
</form>
</body>
</html>
