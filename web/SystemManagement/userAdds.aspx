<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_userAdds" %>
<html>
<head><title>自定义字段</title></head>
<body>
<form id="form1" runat="server">
<a href="add_user_adds.aspx" target="_blank">新建字段</a>
<asp:DataList ID="DataList1" runat="server" OnDeleteCommand="DataList1_DeleteCommand" OnItemDataBound="DataList1_ItemDataBound">
<ItemTemplate>
<asp:Label ID="Label4" runat="server" Text='<%# Eval("id") %>' />
<%# Eval("show_name") %> <%# Eval("vtfile_name") %> <%# Eval("ntype") %> 枚举:<%# mjYes(Eval("drop_yes")) %> <%# Eval("dataDic_name") %> <%# Eval("default_value") %> <%# getUname(Eval("adder")) %> <%# Eval("cdate") %>
<asp:ImageButton ID="ImageButton6" runat="server" AlternateText="删除" CommandName="delete" />
</ItemTemplate>
</asp:DataList>
</form>
</body>
</html>
