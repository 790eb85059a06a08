<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_toCheck" %>
<html>
<head><title>待我审核</title>
<script type="text/javascript">
function openw(u, w, h) { window.open(u, '', 'width=' + w + ',height=' + h + ',resizable=yes,scrollbars=yes'); return false; }
function sx(id, t) { openw('checkLeaderWords.aspx?fileno=' + id + '&type=' + t, 650, 400); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>"><SelectParameters><asp:Parameter Name="leaderid" /></SelectParameters></asp:SqlDataSource>
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
 OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox3" runat="server" AutoPostBack="true" ValidationGroup='<%# Eval("id") %>' OnCheckedChanged="CheckBox3_CheckedChanged" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="文件编号"><ItemTemplate><asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' style="display:none" /><%# Eval("fileno") %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="文件名称"><ItemTemplate><a href="#" onclick="<%# getFileid(Eval("fid")) %>"><%# Eval("fname") %></a></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="version" HeaderText="版本" />
<asp:BoundField DataField="people" HeaderText="编制人" />
<asp:TemplateField HeaderText="创建人"><ItemTemplate><%# getUname(Eval("loginid")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="审核人"><ItemTemplate><%# getChecker(Eval("fileno")) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:yyyy-MM-dd}" />
<asp:TemplateField HeaderText="审核意见"><ItemTemplate><asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="查看" ValidationGroup='<%# Eval("fid") %>' /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Button ID="Button1" runat="server" Text="审核" OnClick="Button1_Click" /> <asp:Label ID="Label2" runat="server" Text="提示：请选择要审核的文件！" Visible="false" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
<asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:TemplateField HeaderText="文件编号"><ItemTemplate><asp:Label ID="lbl_id" runat="server" Text='<%# Eval("id") %>' style="display:none" /><%# Eval("fileno") %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="fname" HeaderText="文件名称" />
<asp:BoundField DataField="version" HeaderText="版本" />
<asp:BoundField DataField="filestate" HeaderText="状态" />
</Columns>
</asp:GridView>
<asp:RadioButton ID="RadioButton1" runat="server" GroupName="result" Text="同意" Checked="true" />
<asp:RadioButton ID="RadioButton2" runat="server" GroupName="result" Text="不同意" />
<asp:RadioButton ID="RadioButton3" runat="server" GroupName="result" Text="转他人" />
<asp:TextBox ID="TextBox5" runat="server" /><asp:Label ID="lbl_loginid" runat="server" style="display:none" />
<asp:Button ID="btn_select" runat="server" Text="选择审核人" OnClick="btn_select_Click" /><br />
<asp:Panel ID="panel_select" runat="server" Visible="false">
<asp:ImageButton ID="ImageButton2" runat="server" AlternateText="关闭" OnClick="ImageButton2_Click" />
<asp:SqlDataSource ID="SqlDataSource_uname" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="gridv_uname" runat="server" DataSourceID="SqlDataSource_uname" AutoGenerateColumns="false" DataKeyNames="uid" OnSelectedIndexChanged="gridv_uname_SelectedIndexChanged">
<Columns>
<asp:CommandField ShowSelectButton="true" SelectText="选择" />
<asp:TemplateField HeaderText="姓名"><ItemTemplate><asp:Label ID="lbl_name" runat="server" Text='<%# Eval("uname") %>' /><asp:Label ID="_loginid" runat="server" Text='<%# Eval("loginid") %>' style="display:none" /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="dept" HeaderText="部门" />
<asp:BoundField DataField="company" HeaderText="公司" />
</Columns>
</asp:GridView>
</asp:Panel>
审核意见：<asp:TextBox ID="TextBox3" runat="server" TextMode="MultiLine" /><br />
<asp:CheckBox ID="CheckBox09" runat="server" Text="发送系统消息" AutoPostBack="true" OnCheckedChanged="CheckBox09_CheckedChanged" />
<asp:CheckBox ID="CheckBox10" runat="server" Text="发送邮件" AutoPostBack="true" OnCheckedChanged="CheckBox10_CheckedChanged" /><br />
<asp:Button ID="Button2" runat="server" Text="确定" Enabled="false" OnClick="Button2_Click" />
<asp:Button ID="Button3" runat="server" Text="取消" OnClick="Button3_Click1" />
</asp:Panel>
<asp:Label ID="Label3" runat="server" />
</form>
</body>
</html>
