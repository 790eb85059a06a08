<%@ Page Language="C#" AutoEventWireup="true" Inherits="pfile_myshare" %>
<html><head><title>共享文件</title></head>
<body>
<form id="form1" runat="server">
共享文件夹: <%= Request.QueryString["id"] == null ? "" : Server.HtmlEncode(GetFN()) %>
<asp:Label ID="Label1" runat="server" Visible="false" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView1_PageIndexChanging">
  <Columns>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:HyperLinkField DataTextField="fname" HeaderText="文件名称" DataNavigateUrlFields="id" DataNavigateUrlFormatString="../Document/openDoc.aspx?from=pfile&amp;shared=yes&amp;id={0}" Target="_blank" />
    <asp:TemplateField HeaderText="文件夹"><ItemTemplate><%# Server.HtmlEncode(GetFN(Eval("folderno"))) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="ftype" HeaderText="类型" />
    <asp:BoundField DataField="bytes" HeaderText="大小" />
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:TemplateField>
      <ItemTemplate>
        <a href='tjpl.aspx?id=<%# Server.UrlEncode(Convert.ToString(Eval("fileno"))) %>' target="_blank">评论</a>
        <a href='plpfile.aspx?id=<%# Server.UrlEncode(Convert.ToString(Eval("fileno"))) %>' target="_blank">查看评论</a>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="System.Data.SqlClient" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"
    SelectCommand="select id, fileno,fname,folderno,ftype,bytes,cdate from Pfile where 1=0" />
</form>
</body></html>
