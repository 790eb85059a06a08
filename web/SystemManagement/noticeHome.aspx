<%@ Page Language="C#" AutoEventWireup="true" Inherits="noticeHome" %>
<script runat="server">
    protected void SqlDataSource1_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        e.Command.Parameters["@today"].Value = DateTime.Today;
    }
</script>
<html>
<head runat="server"><title>系统公告</title></head>
<body>
<form id="form1" runat="server">
<b>系统公告</b>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
  SelectCommand="select theme, person, cdate, contents from notice where edate is null or edate >= @today order by cdate desc" OnSelecting="SqlDataSource1_Selecting">
  <SelectParameters><asp:Parameter Name="today" Type="DateTime" /></SelectParameters>
</asp:SqlDataSource>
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
