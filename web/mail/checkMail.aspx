<%@ Page Language="C#" AutoEventWireup="true" Inherits="mail_checkMail" %>
<html>
<head><title>阅读邮件</title></head>
<body>
<form id="form1" runat="server">
<asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="SqlDataSource2" AutoGenerateRows="false">
<Fields>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="发件人"><ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="topic" HeaderText="主题" />
<asp:BoundField DataField="contents" HeaderText="内容" />
<asp:BoundField DataField="cdate" HeaderText="时间" />
<asp:TemplateField HeaderText="级别"><ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="状态"><ItemTemplate><img src='<%# Getimg(Eval("reads")) %>' alt="" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="附件名"><ItemTemplate><%# Getattname(Eval("attId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="附件">
<ItemTemplate>
<a href='QXSWJ.aspx?file=<%# Eval("attId") %>&amp;hz=<%# System.IO.Path.GetExtension(Getattname(Eval("attId"))).TrimStart('.') %>'><%# Getattname2(Eval("attId")) %></a>
<asp:LinkButton ID="LinkButton1" runat="server" Text="另存" OnClick="LinkButton1_Click" />
<asp:LinkButton ID="LinkButton2" runat="server" Text="打开" OnClick="LinkButton2_Click" />
<asp:Label ID="Label5" runat="server" Text="没有附件" Visible="false" />
</ItemTemplate>
</asp:TemplateField>
</Fields>
</asp:DetailsView>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" />
<a href="receiveMail.aspx">返回</a>
</form>
</body>
</html>
