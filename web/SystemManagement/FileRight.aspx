<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_FileRight" %>
<html>
<head><title>文件权限</title></head>
<body>
<form id="form1" runat="server">
禁止阅读的用户：<asp:TextBox ID="txt_userlist" runat="server" TextMode="MultiLine" /><br />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:DataList ID="DataList1" runat="server" RepeatColumns="4" OnItemDataBound="DataList1_ItemDataBound1">
    <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") + "(" + Eval("dept") + ")" %>' OnCheckedChanged="CheckBox1_CheckedChanged" /></ItemTemplate>
</asp:DataList>
<asp:Button ID="btn_submit" runat="server" Text="提交" OnClick="btn_submit_Click" />
<asp:Label ID="Label1" runat="server" />
</form>
</body>
</html>
