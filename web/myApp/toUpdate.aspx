<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_toUpdate" %>
<html>
<head><title>修改申请</title>
<script type="text/javascript">
function openw(url, w, h) { window.open(url, '', 'width=' + w + ',height=' + h); }
function ssx(id, type) { window.open('checkLeaderWords.aspx?id=' + id + '&type=' + type, '', 'width=650,height=400'); }
function df(fid) { window.open('../Document/openDoc.aspx?from=vtfile&id=' + fid); }
function sx(id) { window.open('updateVer.aspx?id=' + id, '', 'width=700,height=500'); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged">
  <asp:ListItem Value="qb" Text="全部" /><asp:ListItem Value="pz" Text="同意" /><asp:ListItem Value="wpz" Text="不同意" /><asp:ListItem Value="dp" Text="待批" /><asp:ListItem Value="wc" Text="完成" />
</asp:DropDownList>
<asp:Label ID="lbl_state" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField HeaderText="文件编号"><ItemTemplate><a href="#" onclick="<%# getUrl(Eval("fileno")) %>"><%# Eval("fileno") %></a></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="文件名称"><ItemTemplate><%# GetNumzi(Eval("fname")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="状态"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("state") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="adate" HeaderText="批准日期" />
    <asp:TemplateField HeaderText="批准人"><ItemTemplate><%# getApproverName(Eval("approverid")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="leaderReason" HeaderText="批准意见" />
    <asp:TemplateField>
      <ItemTemplate>
        <asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="审批意见" ValidationGroup='<%# Eval("id") %>' />
        <asp:LinkButton ID="linkb_download" runat="server" Text="下载" Visible="false" ValidationGroup='<%# getFileid(Eval("fileno")) %>' />
        <asp:LinkButton ID="linkb_update" runat="server" Text="上传新版本" Visible="false" ValidationGroup='<%# Eval("id") %>' />
      </ItemTemplate>
    </asp:TemplateField>
    <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" Visible="false" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="SELECT id, fileno, fname, state, leaderReason, adate, approverid FROM fileApp WHERE 1=0" />
</form>
</body>
</html>
