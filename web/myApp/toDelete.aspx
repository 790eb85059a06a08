<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_toDelete" %>
<html>
<head><title>销毁申请</title>
<script type="text/javascript">
function ssx(id, type) { window.open('checkLeaderWords.aspx?id=' + id + '&type=' + type, '', 'width=650,height=400'); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
<asp:Label ID="lbl_state" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="LinkButton2" runat="server" Text="确定销毁" CommandName='<%# Eval("id") %>' OnClick="LinkButton2_Click" OnClientClick="return confirm('确定销毁该文件？');" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="文件编号"><ItemTemplate><a href="../Document/docpage2.aspx?id=<%# getFileid(Eval("fileno")) %>" target="_blank"><%# Eval("fileno") %></a></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="文件名称"><ItemTemplate><%# GetNumzi(Eval("fname")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="状态"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("state") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="adate" HeaderText="批准日期" />
    <asp:TemplateField HeaderText="批准人"><ItemTemplate><%# GetDelEAer(Eval("approverid")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="批准意见"><ItemTemplate><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("leaderReason"))) %> <asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="审批意见" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="放弃" Visible="false" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="SELECT id, fileno, fname, state, leaderReason, adate, approverid FROM fileApp WHERE 1=0" />
</form>
</body>
</html>
