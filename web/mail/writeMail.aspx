<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_Default" %>
<html>
<head><title>写邮件</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>收件人</td><td><asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" Width="400" /></td></tr>
<tr><td>主题</td><td><asp:TextBox ID="TextBox2" runat="server" Width="400" /> <asp:CheckBox ID="CheckBox1" runat="server" Text="紧急" /></td></tr>
<tr><td>内容</td><td><asp:TextBox ID="TextBox3" runat="server" TextMode="MultiLine" Rows="8" Width="400" /></td></tr>
<tr><td>附件</td><td><asp:FileUpload ID="FileUpload1" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="发送" OnClick="Button1_Click" /> <asp:Label ID="Label2" runat="server" ForeColor="Red" /></td></tr>
</table>
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true"
    OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:BoundField DataField="Uid" HeaderText="编号" />
<asp:BoundField DataField="loginId" HeaderText="登录名" />
<asp:BoundField DataField="Uname" HeaderText="姓名" />
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" Text="全选" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox3_CheckedChanged" ValidationGroup='<%# Eval("loginId") %>' /></ItemTemplate>
</asp:TemplateField>
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" />
</form>
</body>
</html>
