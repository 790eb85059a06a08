<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_returnLentFile" %>
<html>
<head runat="server"><title>借阅记录</title></head>
<body>
<form id="form1" runat="server">
<asp:ImageButton ID="toexcel" runat="server" AlternateText="导出" OnClick="toexcel_Click" />
<input type="hidden" id="output_sql" runat="server" />
<input type="hidden" id="output_name" runat="server" />
<asp:ImageButton ID="img_return" runat="server" AlternateText="回收" OnClick="return_Click" />
<asp:ImageButton ID="img_del" runat="server" AlternateText="删除" OnClick="img_del_Click" />
<asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="../Images/arrow_d.gif" AlternateText="查询" OnClick="ImageButton1_Click" />
<asp:Label ID="lblstate" runat="server" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
  <asp:TextBox ID="txtKeyword" runat="server" />
  <asp:DropDownList ID="dpdKeywords" runat="server">
    <asp:ListItem Value="fname">文件名称</asp:ListItem><asp:ListItem Value="fileno">文件编号</asp:ListItem><asp:ListItem Value="lenderid">借阅人</asp:ListItem><asp:ListItem Value="approverid">批准人</asp:ListItem><asp:ListItem Value="edate">是否过期</asp:ListItem><asp:ListItem Value="returned">是否回收</asp:ListItem>
  </asp:DropDownList>
  <input type="radio" id="Radio1" name="rdo" runat="server" checked="true" />模糊
  <input type="radio" id="Radio2" name="rdo" runat="server" />精确
  <input type="checkbox" id="Checkbox1" runat="server" />借阅日期 从 <input type="text" id="txtD1" runat="server" /> 到 <input type="text" id="txtD2" runat="server" />
  <asp:Button ID="btnSubmit" runat="server" Text="查询" OnClick="btnSubmit_Click" />
  <asp:Label ID="lbl_state" runat="server" />
</asp:Panel>
<asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" />
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView1_PageIndexChanging">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" ValidationGroup='<%# Eval("id") %>' OnCheckedChanged="CheckBox1_CheckedChanged" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
    <asp:BoundField DataField="fname" HeaderText="文件名称" />
    <asp:BoundField DataField="version" HeaderText="版本" />
    <asp:TemplateField HeaderText="借阅人"><ItemTemplate><%# getReceiverName(Eval("lenderid")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="批准人"><ItemTemplate><%# getReceiverName(Eval("approverid")) %></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="adate" HeaderText="借阅日期" />
    <asp:TemplateField HeaderText="有效期"><ItemTemplate><asp:Label ID="lbl_expire" runat="server" Text='<%# ExpireOrNot(Eval("id")) %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
</form>
</body>
</html>
