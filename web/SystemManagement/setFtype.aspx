<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_setFtype" %>
<html>
<head><title>文件类型</title></head>
<body>
<form id="form1" runat="server">
扩展名<input id="Text1" type="text" runat="server" />
<asp:DropDownList ID="DropDownList1" runat="server">
<asp:ListItem>0-直接打开</asp:ListItem><asp:ListItem>1-Office控件打开</asp:ListItem><asp:ListItem>2-浏览控件打开</asp:ListItem>
</asp:DropDownList>
<input id="Button1" type="submit" value="保存" runat="server" onserverclick="Button1_ServerClick" />
<asp:DataList ID="DataList1" runat="server" OnDeleteCommand="DataList1_DeleteCommand">
<ItemTemplate>
<asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' /> <%# Eval("ftype") %> <%# Eval("openWay") %>
<asp:LinkButton ID="LinkButton1" runat="server" Text="删除" CommandName="delete" />
</ItemTemplate>
</asp:DataList>
第<asp:Label ID="lblCurrent" runat="server" Text="1" />页/共<asp:Label ID="lblTotal" runat="server" />页
<asp:LinkButton ID="linkbPrev" runat="server" Text="上一页" OnClick="linkbPrev_Click" />
<asp:LinkButton ID="linkbNext" runat="server" Text="下一页" OnClick="linkbNext_Click" />
</form>
</body>
</html>
