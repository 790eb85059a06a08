<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_toDo" %>
<html>
<head><title>待办邮件</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
待办 <asp:Label ID="lbl_db" runat="server" /> 封
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true"
    OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging1">
<Columns>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox3_CheckedChanged" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="发件人"><ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="主题"><ItemTemplate><a href='checkMail.aspx?id=<%# Eval("id") %>'><%# Server.HtmlEncode(Convert.ToString(Eval("topic"))) %></a></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="内容"><ItemTemplate><%# Server.HtmlEncode(GetContents20(Eval("contents"))) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="cdate" HeaderText="时间" />
<asp:TemplateField HeaderText="级别"><ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField><ItemTemplate><img src='<%# Getimg(Eval("reads")) %>' alt="" /><img src='<%# Getimg1(Eval("toDo")) %>' alt="" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Button ID="Button6" runat="server" Text="取消待办" OnClick="Button6_Click" />
</form>
</body>
</html>
