<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_addDicName" %>
<html>
<head><title>新建枚举名称</title></head>
<body>
<form id="form1" runat="server">
枚举名称<asp:TextBox ID="TextBox1" runat="server" OnTextChanged="TextBox1_TextChanged" /><br />
描述<asp:TextBox ID="TextBox3" runat="server" /><br />
<asp:Button ID="Button1" runat="server" Text="添加" OnClick="Button1_Click" />
<asp:Button ID="Button3" runat="server" Text="重置" OnClick="Button3_Click" />
<asp:Label ID="lblState" runat="server" ForeColor="Red" Visible="false" />
</form>
</body>
</html>
