<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_createpfile" %>
<html><head><title>上传个人文件</title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="log" runat="server" />
<input type="hidden" id="sqlcon" runat="server" />
<input type="hidden" id="pwd" runat="server" />
<input type="hidden" id="treeid" runat="server" />
</form>
</body></html>
