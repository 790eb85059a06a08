<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_changePwd" %>
<html>
<head><title>修改密码</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>原密码</td><td><asp:TextBox ID="TextBox1" runat="server" TextMode="Password" /></td></tr>
<tr><td>新密码</td><td><asp:TextBox ID="TextBox2" runat="server" TextMode="Password" /></td></tr>
<tr><td>确认新密码</td><td><asp:TextBox ID="TextBox3" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="修改" OnClick="Button1_Click" /> <asp:Button ID="Button2" runat="server" Text="重置" OnClick="Button2_Click" /></td></tr>
</table>
<asp:Label ID="Label1" runat="server" ForeColor="Red" />
</form>
</body>
</html>
