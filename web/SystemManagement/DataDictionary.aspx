<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_DataDictionary" %>
<html>
<head><title>数据字典</title></head>
<body>
<form id="form1" runat="server">
<a href="addDicName.aspx" target="_blank">新建枚举名称</a>
<asp:DataList ID="DataList1" runat="server" OnDeleteCommand="DataList1_DeleteCommand" OnItemDataBound="DataList1_ItemDataBound">
<ItemTemplate>
<asp:Label ID="Label4" runat="server" Text='<%# Eval("dataname") %>' Visible="false" />
<a href='addDicValue.aspx?datadid=<%# Eval("dataid") %>' target="_blank"><asp:Label ID="lblname" runat="server" Text='<%# Eval("dataname") %>' /></a>
<%# Eval("datadescription") %>
<asp:ImageButton ID="ImageButton6" runat="server" AlternateText="删除" CommandName="delete" />
</ItemTemplate>
</asp:DataList>
</form>
</body>
</html>
