<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_SettingRole" %>
<html>
<head><title>角色管理</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label1" runat="server" /><asp:Label ID="Label3" runat="server" /><asp:Label ID="Label4" runat="server" /><asp:Label ID="Label6" runat="server" /><asp:Label ID="Label7" runat="server" />
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="新建角色" OnClick="ImageButton1_Click" />
<asp:ImageButton ID="ImageButton3" runat="server" AlternateText="导出" OnClick="ImageButton3_Click" />
<asp:DataList ID="DataList1" runat="server" OnDeleteCommand="DataList1_DeleteCommand" OnItemDataBound="DataList1_ItemDataBound">
<ItemTemplate>
<asp:Label ID="lbl_roleid" runat="server" Text='<%# Eval("roleid") %>' />
<%# Eval("rolename") %> <%# Eval("roleType") %>
<asp:LinkButton ID="lb_edit" runat="server" Text="修改" CommandName='<%# Eval("roleid") %>' OnClick="LinkButton1_Click" />
<a href='addRoleQX.aspx?id=<%# Eval("roleid") %>' target="_blank">权限</a>
<asp:ImageButton ID="LinkButton2" runat="server" AlternateText="删除" CommandName="delete" OnClick="LinkButton2_Click" />
</ItemTemplate>
</asp:DataList>
第<asp:Label ID="Label2" runat="server" Text="1" />页/共<asp:Label ID="Label5" runat="server" />页
<asp:LinkButton ID="LinkButton1" runat="server" Text="上一页" OnClick="ImageButton7_Click" />
<asp:LinkButton ID="LinkButton3" runat="server" Text="下一页" OnClick="ImageButton8_Click" />
</form>
</body>
</html>
