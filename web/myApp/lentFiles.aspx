<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_lentFiles" %>
<html>
<head><title>借阅申请</title>
<script type="text/javascript">
function ssx(id, type) { window.open('checkLeaderWords.aspx?id=' + id + '&type=' + type, '', 'width=650,height=400'); }
function df(fid, mapid) { window.open('../Document/openDoc.aspx?from=vtfile&id=' + fid + '&map=lentfile&mapid=' + mapid); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
<asp:Label ID="lblstate" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField HeaderText="文件编号"><ItemTemplate><a href='<%# getHref(Eval("id")) %>' target='<%# getTarget(Eval("id")) %>' style='<%# getStyle(Eval("id")) %>'><%# Eval("fileno") %></a></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:TemplateField HeaderText="状态"><ItemTemplate><asp:Label ID="lbl_state" runat="server" Text='<%# Eval("state") %>' ToolTip='<%# getDownload(Eval("id")) %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="adate" HeaderText="批准日期" />
    <asp:BoundField DataField="edate" HeaderText="到期日期" />
    <asp:TemplateField HeaderText="批准人"><ItemTemplate><%# getApproverName(Eval("approverid")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="leaderReason" HeaderText="批准意见" />
    <asp:TemplateField>
      <ItemTemplate>
        <asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="审批意见" ValidationGroup='<%# Eval("id") %>' />
        <asp:LinkButton ID="linkb_download" runat="server" Text="下载" Visible="false" ValidationGroup='<%# getFid(Eval("fileno")) + "," + Eval("id") %>' />
        <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="撤回" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="select id,fileno,fname,state,adate,edate,leaderReason,approverid,downloads,prints from lentFile where 1=0" />
</form>
</body>
</html>
