<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_addRelated" %>
<html>
<head><title>添加相关文件</title></head>
<body>
<form id="form1" runat="server">
文件编号：<asp:Label ID="Label1" runat="server" /><br />
文件名称：<asp:Label ID="Label2" runat="server" /><br />
<table><tr>
<td valign="top"><asp:TreeView ID="TreeView1" runat="server" /></td>
<td valign="top"><iframe name="relatedFam" width="600" height="400"></iframe></td>
</tr></table>
<asp:Button ID="Button1" runat="server" Text="关闭" OnClick="Button1_Click" />
</form>
</body>
</html>
