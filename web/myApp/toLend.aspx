<%@ Page Language="C#" AutoEventWireup="true" Inherits="myApp_toLend" %>
<html>
<head><title>借阅申请</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label2" runat="server" /> <asp:Label ID="Label3" runat="server" Visible="false" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound1">
  <Columns>
    <asp:TemplateField>
      <HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged1" /></HeaderTemplate>
      <ItemTemplate><asp:CheckBox ID="chk_id" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:BoundField DataField="version" HeaderText="版本" />
    <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="借阅批准人"><ItemTemplate><%# GetUname(Eval("lendapprover")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="cdate" HeaderText="日期" />
  </Columns>
</asp:GridView>
<asp:Button ID="button1" runat="server" Text="借阅" OnClick="button1_Click" /> <asp:Button ID="Button4" runat="server" Text="刷新" OnClick="Button4_Click" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
  <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
  <asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false" OnDataBound="GridView2_DataBound">
    <Columns>
      <asp:TemplateField>
        <ItemTemplate><asp:CheckBox ID="chk_selected_id" runat="server" ValidationGroup='<%# Eval("id") %>' /><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' Visible="false" /></ItemTemplate>
      </asp:TemplateField>
      <asp:BoundField DataField="fileno" HeaderText="文件编号" />
      <asp:BoundField DataField="fname" HeaderText="文件名称" />
      <asp:BoundField DataField="version" HeaderText="版本" />
    </Columns>
  </asp:GridView>
  借阅理由 <asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" /><br />
  <asp:CheckBox ID="chk_prints" runat="server" Text="打印" /> <asp:CheckBox ID="chk_downloads" runat="server" Text="下载" />
  <asp:CheckBox ID="CheckBox3" runat="server" Text="发送系统消息" Checked="true" /> <asp:CheckBox ID="CheckBox4" runat="server" Text="发送邮件" /><br />
  <asp:Button ID="Button3" runat="server" Text="提交申请" OnClick="Button3_Click" /> <asp:Button ID="Button2" runat="server" Text="取消" OnClick="Button2_Click" />
  <asp:Label ID="Label4" runat="server" />
</asp:Panel>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="SELECT fileno, fname, id, version, filestate, people, cdate, lendapprover FROM vtFile WHERE 1=0" />
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="System.Data.SqlClient" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="SELECT fileno, fname, id, version, people, cdate FROM vtFile WHERE 1=0" />
</form>
</body>
</html>
