<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_checkMemo" %>
<html>
<head><title>版本修改备忘</title></head>
<body>
<form id="form1" runat="server">
文件名称：<asp:Label ID="lbl_fname" runat="server" /><br />
<pre><%= HttpUtility.HtmlEncode(getMemo()) %></pre>
</form>
</body>
</html>
