<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_mailBox" %>
<html>
<head><title>邮箱设置</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>邮箱</td><td><asp:TextBox ID="TextBox1" runat="server" /></td></tr>
<tr><td>用户名</td><td><asp:TextBox ID="TextBox2" runat="server" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="TextBox3" runat="server" /></td></tr>
<tr><td>SMTP</td><td><asp:TextBox ID="TextBox4" runat="server" /></td></tr>
<tr><td>POP3</td><td><asp:TextBox ID="TextBox5" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Button2" runat="server" Text="保存" OnClick="Button2_Click" /> <asp:Button ID="Button1" runat="server" Text="清空" OnClick="Button1_Click" /></td></tr>
</table>
<asp:Label ID="Label1" runat="server" ForeColor="Red" />
</form>
</body>
</html>
