<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_LogManagement" %>
<html>
<head runat="server"><title>系统日志</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:ImageButton ID="ImageButton3" runat="server" AlternateText="导出" OnClick="ImageButton3_Click" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
<ContentTemplate>
<asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" OnClick="ImageButton2_Click" />
<asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" />
<asp:DataList ID="DataList1" runat="server" OnItemCommand="DataList1_ItemCommand" OnDeleteCommand="DataList1_DeleteCommand" OnItemDataBound="DataList1_ItemDataBound">
  <ItemTemplate>
    <asp:CheckBox ID="CheckBox1" runat="server" />
    <asp:Label ID="Label1" runat="server" Text='<%# Eval("logid") %>' />
    <%# Eval("uname") %> <%# Eval("ip") %> <%# Eval("logcontent") %> <%# Eval("logObject") %> <%# Eval("logdate") %>
    <asp:ImageButton ID="ImageButton5" runat="server" AlternateText="删除" CommandName="delete" />
  </ItemTemplate>
</asp:DataList>
<asp:Label ID="Label3" runat="server" Text="第" /><asp:Label ID="Label2" runat="server" /><asp:Label ID="Label4" runat="server" Text="页/共" /><asp:Label ID="Label5" runat="server" /><asp:Label ID="Label6" runat="server" Text="页" />
<asp:LinkButton ID="LinkButton1" runat="server" Text="上一页" OnClick="ImageButton1_Click" />
<asp:LinkButton ID="LinkButton2" runat="server" Text="下一页" OnClick="ImageButton7_Click" />
<asp:Label ID="lbl_to" runat="server" Text="转到" />
<asp:DropDownList ID="dpd_Page" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpd_Page_SelectedIndexChanged" />
<asp:Label ID="lbl_tail" runat="server" Text="页" />
<asp:Label ID="Label1" runat="server" />
</ContentTemplate>
</asp:UpdatePanel>
</form>
</body>
</html>
