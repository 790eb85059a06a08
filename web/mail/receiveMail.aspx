<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_receiveMail" %>
<html>
<head><title>收件箱</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
共 <asp:Label ID="Label1" runat="server" /> 封，未读 <asp:Label ID="Label2" runat="server" /> 封
<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_TextChanged">
<asp:ListItem Value="0" Text="未读" />
<asp:ListItem Value="1" Text="已读" />
</asp:DropDownList>
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="<%# pageSize %>"
    OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging1">
<Columns>
<asp:TemplateField HeaderText="编号"><ItemTemplate><asp:Label ID="lblid" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox3_CheckedChanged" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="发件人"><ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="主题"><ItemTemplate><a href='checkMail.aspx?id=<%# Eval("id") %>'><%# Server.HtmlEncode(Convert.ToString(Eval("topic"))) %></a></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="内容"><ItemTemplate><%# Server.HtmlEncode(GetContents20(Eval("contents"))) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="cdate" HeaderText="时间" />
<asp:TemplateField HeaderText="级别"><ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="附件"><ItemTemplate><%# Getattname(Eval("attId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField><ItemTemplate><img src='<%# Getimg(Eval("reads")) %>' alt="" /><img src='<%# Getimg1(Eval("toDo")) %>' alt="" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Button ID="Button3" runat="server" Text="设为已读" OnClick="Button3_Click" />
<asp:Button ID="Button8" runat="server" Text="设为未读" OnClick="Button8_Click" />
<asp:Button ID="Button7" runat="server" Text="设为待办" OnClick="Button7_Click" />
<asp:Button ID="Button1" runat="server" Text="移到回收站" OnClick="Button1_Click" />
<asp:Button ID="Button6" runat="server" Text="彻底删除" OnClick="Button6_Click" />
</form>
</body>
</html>
