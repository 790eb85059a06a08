<%@ Page Language="C#" Inherits="relogin" %>
<html>
<head><title>登录</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>用户名</td><td><asp:TextBox ID="txtLoginId" runat="server" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></td></tr>
</table>
<asp:Label ID="lblMsg" runat="server" ForeColor="Red" />
</form>
</body>
</html>
