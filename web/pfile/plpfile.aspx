<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_plpfile" %>
<html><head><title>评论</title></head>
<body>
<form id="form1" runat="server">
文件: <asp:Label ID="Label1" runat="server" />
<asp:Label ID="lbl_state" runat="server" Visible="false" Text="暂无评论" />
<asp:Repeater ID="Repeater1" runat="server">
  <ItemTemplate><p><%# Server.HtmlEncode(GetName(Convert.ToString(Eval("loginid")))) %> (<%# Eval("cdate") %>): <%# Server.HtmlEncode(Convert.ToString(Eval("views"))) %></p></ItemTemplate>
</asp:Repeater>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" />
</form>
</body></html>
