<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_sysFtp" %>
<html>
<head runat="server"><title>FTP服务器</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:ImageButton ID="ImageButton2" runat="server" Enabled="false" AlternateText="创建ftp" OnClick="ImageButton2_Click" />
<asp:ImageButton ID="img_refresh" runat="server" AlternateText="刷新" OnClick="img_refresh_Click" />
<asp:Label ID="lblState" runat="server" />
<asp:Label ID="Label7" runat="server" Visible="false" />
<asp:Panel ID="Panel1" runat="server">
  ftp名称 <asp:TextBox ID="txtftpname" runat="server" /><br />
  ftp路径 ftp://<asp:TextBox ID="txtftppath" runat="server" /><br />
  登陆名 <asp:TextBox ID="txtlogin" runat="server" /><br />
  密码 <asp:TextBox ID="txtpwd" runat="server" TextMode="Password" /><br />
  <asp:CheckBox ID="radioDefault" runat="server" Text="设为默认" /><br />
  <asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" />
  <asp:Button ID="btn_reset" runat="server" Text="重置" OnClick="btn_reset_Click" />
  <asp:Button ID="Button2" runat="server" Text="取消" OnClick="Button2_Click" />
</asp:Panel>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" OnSelecting="SqlDataSource1_Selecting" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" OnDataBound="GridView1_DataBound">
  <Columns>
    <asp:BoundField DataField="ftp名称" HeaderText="ftp名称" />
    <asp:BoundField DataField="ftp路径" HeaderText="ftp路径" />
    <asp:BoundField DataField="登陆名" HeaderText="登陆名" />
    <asp:BoundField DataField="默认ftp" HeaderText="默认ftp" />
    <asp:TemplateField>
      <ItemTemplate>
        <asp:Button ID="Button3" runat="server" Text="设为默认" CommandName='<%# Eval("ftp名称") %>' OnClick="Button3_Click" />
        <asp:ImageButton ID="delImage" runat="server" AlternateText="删除" CommandName='<%# Eval("ftp名称") %>' OnClick="delImage_Click" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
</form>
</body>
</html>
