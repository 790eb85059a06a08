<%@ Page Language="C#" AutoEventWireup="true" Inherits="pInfo_findPwd" %>
<html>
<head><title>密码提示问题</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>问题</td><td><asp:TextBox ID="TextBox1" runat="server" /></td></tr>
<tr><td>答案</td><td><asp:TextBox ID="TextBox2" runat="server" /></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="保存" onserverclick="Button1_ServerClick" /></td></tr>
</table>
<asp:Label ID="Label1" runat="server" ForeColor="Red" />
</form>
</body>
</html>
