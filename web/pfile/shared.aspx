<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_shared" %>
<html><head><title>共享文件夹</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
共享文件夹: <asp:Label ID="Label1" runat="server" /> <asp:Label ID="Label3" runat="server" />
<asp:ImageButton ID="ImageButton2" runat="server" AlternateText="添加共享用户" OnClick="ImageButton2_Click" />
<asp:GridView ID="GridView4" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView4_PageIndexChanging">
  <Columns>
    <asp:BoundField DataField="Uname" HeaderText="姓名" />
    <asp:BoundField DataField="loginid" HeaderText="登录名" />
    <asp:BoundField DataField="dept" HeaderText="部门" />
    <asp:BoundField DataField="duty" HeaderText="职务" />
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="LinkButton2" runat="server" Text="取消共享" CommandName='<%# Eval("Uid") %>' OnClick="LinkButton2_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Panel ID="Panel1" runat="server" Visible="false">
  部门: <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_TextChanged" />
  <asp:GridView ID="GridView3" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" OnPageIndexChanging="GridView3_PageIndexChanging">
    <Columns>
      <asp:TemplateField>
        <HeaderTemplate><asp:CheckBox ID="chk_selectAll" runat="server" AutoPostBack="true" OnCheckedChanged="chk_selectAll_CheckedChanged" /></HeaderTemplate>
        <ItemTemplate><asp:CheckBox ID="chk_uid" runat="server" ToolTip='<%# Eval("uid") %>' /></ItemTemplate>
      </asp:TemplateField>
      <asp:BoundField DataField="uname" HeaderText="姓名" />
      <asp:BoundField DataField="loginid" HeaderText="登录名" />
      <asp:BoundField DataField="dept" HeaderText="部门" />
      <asp:BoundField DataField="duty" HeaderText="职务" />
    </Columns>
  </asp:GridView>
  <asp:Button ID="Button5" runat="server" Text="确定" OnClick="Button5_ServerClick" />
  <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
</asp:Panel>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" />
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="System.Data.SqlClient" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="select Uname,Uid,dept,loginid,duty from vtUser where 1=0" />
</form>
</body></html>
