<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_NoticeManagement" %>
<html>
<head runat="server"><title>公告管理</title></head>
<body>
<form id="form1" runat="server">
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="添加" OnClientClick="window.open('AddNotice.aspx');return false;" />
<asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" OnClick="ImageButton2_Click" />
<asp:ImageButton ID="toexcel" runat="server" AlternateText="导出" OnClick="toexcel_Click" />
<asp:ImageButton ID="img_open" runat="server" ImageUrl="../Images/arrow_d.gif" AlternateText="查询" OnClick="img_open_Click" />
<input type="hidden" id="output_sql" runat="server" />
<input type="hidden" id="output_name" runat="server" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
  <asp:TextBox ID="txtKeyword" runat="server" />
  <asp:DropDownList ID="dpdKeywords" runat="server">
    <asp:ListItem Value="theme">主题</asp:ListItem><asp:ListItem Value="person">创建人</asp:ListItem><asp:ListItem Value="edate">是否过期</asp:ListItem>
  </asp:DropDownList>
  <input type="radio" id="Radio1" name="rdo" runat="server" checked="true" />模糊
  <input type="radio" id="Radio2" name="rdo" runat="server" />精确
  <input type="checkbox" id="Checkbox1" runat="server" />创建日期 从 <input type="text" id="txtD1" runat="server" /> 到 <input type="text" id="txtD2" runat="server" />
  <asp:Button ID="btnSubmit" runat="server" Text="查询" OnClick="btnSubmit_Click" />
  <asp:Label ID="lbl_state" runat="server" />
</asp:Panel>
<asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView1_PageIndexChanging">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" ToolTip='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
    <asp:HyperLinkField DataTextField="theme" DataNavigateUrlFields="id" DataNavigateUrlFormatString="AddNotice.aspx?ID={0}" Target="_blank" HeaderText="主题" />
    <asp:BoundField DataField="person" HeaderText="创建人" />
    <asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:d}" />
    <asp:BoundField DataField="edate" HeaderText="过期日期" DataFormatString="{0:d}" />
    <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ImageButton6" runat="server" AlternateText="移除" CommandName='<%# Eval("id") %>' OnClick="ImageButton6_Click" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
</form>
</body>
</html>
