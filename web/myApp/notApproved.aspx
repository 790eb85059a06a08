<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_notApproved" %>
<html>
<head><title>退回的文件</title>
<script type="text/javascript">
function px(fid, type) { window.open('../myWorks/checkLeaderWords.aspx?fileno=' + fid + '&type=' + type, '', 'width=650,height=400'); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Label ID="lbl_state" runat="server" /> <asp:Label ID="Label3" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField HeaderText="文件编号"><ItemTemplate><a href="#" onclick="window.open('CreateFile2.aspx?id=<%# Eval("id") %>','','width=800,height=600');return false;"><%# Eval("fileno") %></a></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:BoundField DataField="version" HeaderText="版本" />
    <asp:BoundField DataField="filestate" HeaderText="状态" />
    <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="审核人"><ItemTemplate><%# getChecker(Eval("fileno")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="批准人"><ItemTemplate><%# getApprover(Eval("fileno")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="退回意见"><ItemTemplate><%# GetEAword(Eval("fileno")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField>
      <ItemTemplate>
        <asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="审核意见" ValidationGroup='<%# Eval("fid") %>' />
        <asp:LinkButton ID="linkb_checkleaderwords2" runat="server" Text="批准意见" ValidationGroup='<%# Eval("fid") %>' />
        <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" CommandName='<%# Eval("fileno") %>' OnClick="ImageButton2_Click" OnClientClick="return confirm('删除该文件？');" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="select id, id as fid, fileno, fname, version, filestate, people, '' as leaderword from vtfile where 1=0" />
</form>
</body>
</html>
