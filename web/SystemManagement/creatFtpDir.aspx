<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_creatFtpDir" %>
<html>
<head runat="server"><title>FTP目录</title></head>
<body>
<form id="form1" runat="server">
当前目录：<asp:Label ID="Label1" runat="server" /> (<asp:Label ID="Label2" runat="server" />)
<asp:ImageButton ID="ImageButton1" runat="server" Enabled="false" AlternateText="新建文件夹" OnClick="ImageButton1_Click" />
<asp:Label ID="Label3" runat="server" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
  <div id="fesdg" runat="server">
    文件夹名称 <asp:TextBox ID="TextBox1" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="创建" OnClick="Button1_Click" />
    <asp:Button ID="Button2" runat="server" Text="取消" OnClick="Button2_Click" />
  </div>
</asp:Panel>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="ftpName" HeaderText="名称" />
    <asp:BoundField DataField="ftpPath" HeaderText="路径" />
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:BoundField DataField="cloginid" HeaderText="创建人" />
    <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
子目录：
<asp:SqlDataSource ID="SqlDataSource2" runat="server" />
<asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false" OnDataBound="GridView2_DataBound">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="ftpName" HeaderText="名称" />
    <asp:BoundField DataField="ftpPath" HeaderText="路径" />
    <asp:BoundField DataField="cdate" HeaderText="创建日期" />
    <asp:BoundField DataField="cloginid" HeaderText="创建人" />
    <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ImageButton3" runat="server" AlternateText="删除" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
</form>
</body>
</html>
