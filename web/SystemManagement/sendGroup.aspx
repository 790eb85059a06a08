<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_sendGroup" %>
<html>
<head><title>发送组</title></head>
<body>
<form id="form1" runat="server">
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" SelectCommand="SELECT distinct nameValue,id from dataDetails where dataname='文件发送组别'" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource1" DataKeyNames="nameValue">
<Columns><asp:BoundField DataField="nameValue" HeaderText="发送组" /><asp:CommandField ShowSelectButton="true" SelectText="成员" /></Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
  SelectCommand="select sendGroup.loginid, Uname, dept from sendGroup, vtUser where groupName=@groupName and sendGroup.loginid=vtUser.loginid order by dept"
  InsertCommand="insert into sendGroup (groupName, loginid) values (@groupName, @loginid)"
  DeleteCommand="delete from sendGroup where groupName=@groupName and loginid=@loginid">
  <SelectParameters><asp:ControlParameter Name="groupName" ControlID="GridView1" PropertyName="SelectedValue" /></SelectParameters>
  <InsertParameters><asp:ControlParameter Name="groupName" ControlID="GridView1" PropertyName="SelectedValue" /><asp:ControlParameter Name="loginid" ControlID="DropDownList1" PropertyName="SelectedValue" /></InsertParameters>
  <DeleteParameters><asp:ControlParameter Name="groupName" ControlID="GridView1" PropertyName="SelectedValue" /><asp:Parameter Name="loginid" /></DeleteParameters>
</asp:SqlDataSource>
<asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" DataSourceID="SqlDataSource2" DataKeyNames="loginid">
<Columns><asp:BoundField DataField="Uname" HeaderText="成员" /><asp:BoundField DataField="dept" HeaderText="部门" /><asp:CommandField ShowDeleteButton="true" DeleteText="移除" /></Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource3" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" SelectCommand="select loginid, Uname from vtUser where state=1 order by dept" />
<asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="SqlDataSource3" DataTextField="Uname" DataValueField="loginid" />
<asp:Button ID="Button1" runat="server" Text="添加成员" OnClick="Button1_Click" />
</form>
</body>
</html>
