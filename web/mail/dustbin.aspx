<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_dustbin" %>
<html>
<head><title>回收站</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Label ID="Label1" runat="server" Visible="false" /><asp:Label ID="Label2" runat="server" Visible="false" />
回收站 <asp:Label ID="lbl_lj" runat="server" /> 封
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true"
    OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox3_CheckedChanged" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="发件人"><ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="主题"><ItemTemplate><a href='checkMail.aspx?id=<%# Eval("id") %>'><%# Server.HtmlEncode(Convert.ToString(Eval("topic"))) %></a></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="cdate" HeaderText="时间" />
<asp:TemplateField HeaderText="级别"><ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField><ItemTemplate><img src='<%# Getimg(Eval("reads")) %>' alt="" /><img src='<%# Getimg1(Eval("toDo")) %>' alt="" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" />
<asp:Button ID="Button3" runat="server" Text="还原" OnClick="Button3_Click" />
<asp:Button ID="Button6" runat="server" Text="设为待办" OnClick="Button6_Click" />
<asp:Button ID="Button1" runat="server" Text="彻底删除" OnClick="Button1_Click" />
<asp:Button ID="Button4" runat="server" Text="回复" OnClick="Button4_Click" />
<asp:Button ID="Button2" runat="server" Text="转发" OnClick="Button2_Click" />
</form>
</body>
</html>
