<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_addDicValue" %>
<html>
<head><title>枚举值</title></head>
<body>
<form id="form1" runat="server">
枚举名称：<asp:Label ID="lbl_dname" runat="server" /><br />
枚举值<asp:TextBox ID="TextBox6" runat="server" /> 序号<asp:TextBox ID="txtssss" runat="server" />
对应<asp:DropDownList ID="drop_mapDataName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drop_mapDataName_SelectedIndexChanged" />
<asp:DropDownList ID="drop_mapNameValue" runat="server" />
<asp:Button ID="Button3" runat="server" Text="添加" OnClick="Button3_Click" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowEditing="GridView1_RowEditing" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowUpdating="GridView1_RowUpdating" OnRowDataBound="GridView1_RowDataBound" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
<Columns>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="枚举值"><ItemTemplate><%# Eval("nameValue") %></ItemTemplate><EditItemTemplate><asp:TextBox ID="txt_value" runat="server" /></EditItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="序号"><ItemTemplate><%# Eval("orderid") %></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox1" runat="server" Text='<%# Eval("orderid") %>' /></EditItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="对应"><ItemTemplate><%# Eval("mapDataName") %> <%# Eval("mapnameValue") %></ItemTemplate><EditItemTemplate><asp:DropDownList ID="dropd_gname" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dropd_gname_SelectedIndexChanged" /><asp:DropDownList ID="dropd_gvalues" runat="server" /></EditItemTemplate></asp:TemplateField>
<asp:CommandField ShowEditButton="true" />
<asp:TemplateField><ItemTemplate><asp:LinkButton ID="LinkButton1" runat="server" Text="删除" CommandName='<%# Eval("id") %>' OnClick="LinkButton1_Click" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
</form>
</body>
</html>
