<%@ Page Language="C#" AutoEventWireup="true" Inherits="noticeHome" %>
<html>
<head runat="server"><title>系统公告</title></head>
<body>
<form id="form1" runat="server">
<b>系统公告</b>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
  SelectCommand="select theme, person, cdate, contents from notice where edate is null or edate >= getdate() - 1 order by cdate desc" />
<asp:Repeater ID="Repeater1" runat="server" DataSourceID="SqlDataSource1">
  <ItemTemplate>
    <h3><%# Eval("theme") %></h3>
    <div><%# Eval("person") %> <%# Eval("cdate", "{0:d}") %></div>
    <div><%# Eval("contents") %></div>
  </ItemTemplate>
</asp:Repeater>
</form>
</body>
</html>
