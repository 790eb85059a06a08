<%@ Page Language="C#" AutoEventWireup="true" Inherits="showLocal" %>
<html><head><title>选择文件夹</title></head>
<body>
<form id="form1" runat="server">
<asp:TreeView ID="TreeView1" runat="server" ExpandDepth="1" OnTreeNodeExpanded="TreeView1_TreeNodeExpanded" OnTreeNodePopulate="TreeView1_TreeNodePopulate" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
</form>
</body></html>
