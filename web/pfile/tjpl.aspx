<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_tjpl" %>
<html><head><title>评论</title></head>
<body>
<form id="form1" runat="server">
文件: <asp:Label ID="Label1" runat="server" /><asp:Label ID="Label2" runat="server" Visible="false" /><br />
<asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /><br />
<asp:Button ID="Button1" runat="server" Text="提交评论" OnClick="Button1_Click" />
</form>
</body></html>
