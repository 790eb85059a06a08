<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_UserManagement" %>
<html>
<head><title>用户管理</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label7" runat="server" />
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="新建用户" OnClick="ImageButton1_Click1" />
<asp:ImageButton ID="ImageButton3" runat="server" AlternateText="导出" OnClick="ImageButton3_Click" />
<asp:DataList ID="DataList1" runat="server" OnDeleteCommand="DataList1_DeleteCommand" OnItemDataBound="DataList1_ItemDataBound">
<ItemTemplate>
<asp:Label ID="Label1" runat="server" Text='<%# Eval("uid") %>' />
<a href='updateUsers.aspx?id=<%# Eval("uid") %>' target="_blank"><%# Eval("loginid") %></a>
<%# Eval("uname") %> <%# Eval("rolename") %> <%# Eval("dept") %>
<asp:ImageButton ID="ImageButton5" runat="server" AlternateText="删除" CommandName="delete" />
</ItemTemplate>
</asp:DataList>
第<asp:Label ID="Label2" runat="server" Text="1" />页/共<asp:Label ID="Label5" runat="server" />页
<asp:LinkButton ID="LinkButton1" runat="server" Text="上一页" OnClick="ImageButton7_Click" />
<asp:LinkButton ID="LinkButton2" runat="server" Text="下一页" OnClick="ImageButton8_Click" />
</form>
</body>
</html>
