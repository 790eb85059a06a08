<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_pfiles" %>
<html>
<head><title>个人文件</title>
<script type="text/javascript">function pfile(url) { window.open(url, "_blank"); return false; }</script>
</head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label2" runat="server" />
<asp:ImageButton ID="img_addPfile" runat="server" AlternateText="新增文件" />
<asp:ImageButton ID="img_reflesh" runat="server" AlternateText="刷新" OnClick="img_reflesh_Click" />
<asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" OnClick="ImageButton2_Click" OnClientClick="return confirm('确定删除所选文件？');" />
<asp:ImageButton ID="toexcel" runat="server" AlternateText="导出" OnClick="toexcel_Click" />
<asp:Panel ID="Panel1" runat="server">
<asp:Label ID="Label1" runat="server" Visible="false" /><asp:Label ID="Label3" runat="server" Visible="false" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField>
      <HeaderTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" /></HeaderTemplate>
      <ItemTemplate><asp:CheckBox ID="CheckBox2" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:HyperLinkField DataTextField="fname" HeaderText="文件名称" DataNavigateUrlFields="id" DataNavigateUrlFormatString="../Document/openDoc.aspx?from=pfile&amp;shared=no&amp;id={0}" Target="_blank" />
    <asp:BoundField DataField="ftype" HeaderText="类型" />
    <asp:BoundField DataField="bytes" HeaderText="大小" />
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:TemplateField>
      <ItemTemplate>
        <a href='openPfile.aspx?fileno=<%# Server.UrlEncode(Convert.ToString(Eval("fileno"))) %>' target="_blank">FTP打开</a>
        <a href='tjpl.aspx?id=<%# Server.UrlEncode(Convert.ToString(Eval("fileno"))) %>' target="_blank">评论</a>
        <a href='plpfile.aspx?id=<%# Server.UrlEncode(Convert.ToString(Eval("fileno"))) %>' target="_blank">查看评论</a>
        <a href='../Document/pfileToDoc.aspx?id=<%# Eval("id") %>&amp;pid=<%# Getid() %>' target="_blank">转为受控文件</a>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
</asp:Panel>
<asp:Label ID="Label4" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" EnableViewState="false" />
</form>
</body>
</html>
