<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_addToTree" %>
<html>
<head><title>文件映射</title></head>
<body>
<form id="form1" runat="server">
文件名称：<asp:Label ID="filename" runat="server" /><br />
所在类别：<asp:Label ID="tname" runat="server" /><br />
<asp:TreeView ID="TreeView1" runat="server" ShowCheckBoxes="All" />
<asp:Button ID="Button1" runat="server" Text="映射到选中类别" OnClick="Button1_Click" />
<asp:Button ID="Button3" runat="server" Text="关闭" OnClick="Button3_Click" /><br />
<asp:Label ID="lblState" runat="server" />
</form>
</body>
</html>
