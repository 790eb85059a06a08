<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_lentRecords" %>
<html>
<head><title>借阅申请</title>
<script type="text/javascript">
function openw(u, w, h) { window.open(u, '', 'width=' + w + ',height=' + h + ',resizable=yes,scrollbars=yes'); return false; }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
 OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" ValidationGroup='<%# Eval("id") %>' OnCheckedChanged="CheckBox2_CheckedChanged" /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="fileno" HeaderText="文件编号" />
<asp:TemplateField HeaderText="文件名称"><ItemTemplate><a href="#" onclick="<%# getFileid(Eval("id")) %>"><%# Eval("fname") %></a></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="version" HeaderText="版本" />
<asp:TemplateField HeaderText="申请人"><ItemTemplate><%# GetName(Eval("lenderId")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="借阅原因"><ItemTemplate><%# Getsub(Eval("lendReason")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="打印"><ItemTemplate><%# GetLendRight(Eval("id")) %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="下载"><ItemTemplate><%# GetDownRight(Eval("id")) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="cdate" HeaderText="申请日期" DataFormatString="{0:yyyy-MM-dd}" />
</Columns>
</asp:GridView>
<asp:Button ID="Button1" runat="server" Text="审批" OnClick="Button1_Click" /> <asp:Label ID="Label1" runat="server" />
<asp:Panel ID="Panel1" runat="server" Visible="false">
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
<asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundField DataField="fileno" HeaderText="文件编号" />
<asp:BoundField DataField="fname" HeaderText="文件名称" />
<asp:TemplateField HeaderText="申请人"><ItemTemplate><%# GetName(Eval("lenderId")) %></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="lendReason" HeaderText="借阅原因" />
</Columns>
</asp:GridView>
<asp:RadioButton ID="RadioButton1" runat="server" GroupName="result" Text="同意" Checked="true" />
<asp:RadioButton ID="RadioButton2" runat="server" GroupName="result" Text="不同意" />
<asp:RadioButton ID="RadioButton3" runat="server" GroupName="result" Text="转他人" />
<asp:TextBox ID="TextBox5" runat="server" /><asp:Label ID="lbl_loginid" runat="server" style="display:none" />
<asp:Button ID="btn_select" runat="server" Text="选择批准人" OnClick="btn_select_Click" /><br />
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
<asp:CheckBox ID="Checkbox1" runat="server" Text="到期时间" /> <input id="txtD1" runat="server" type="text" />
<asp:DropDownList ID="dropd_h" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>01</asp:ListItem><asp:ListItem>02</asp:ListItem><asp:ListItem>03</asp:ListItem><asp:ListItem>04</asp:ListItem><asp:ListItem>05</asp:ListItem><asp:ListItem>06</asp:ListItem><asp:ListItem>07</asp:ListItem><asp:ListItem>08</asp:ListItem><asp:ListItem>09</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>16</asp:ListItem><asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem></asp:DropDownList>:<asp:DropDownList ID="dropd_m" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>45</asp:ListItem><asp:ListItem>59</asp:ListItem></asp:DropDownList>:<asp:DropDownList ID="dropd_s" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>45</asp:ListItem><asp:ListItem>59</asp:ListItem></asp:DropDownList><br />
审批意见：<asp:TextBox ID="TextBox3" runat="server" TextMode="MultiLine" /><br />
<asp:CheckBox ID="CheckBox10" runat="server" Text="发送邮件" /><br />
<asp:Button ID="Button2" runat="server" Text="确定" Enabled="false" OnClick="Button2_Click" />
<asp:Button ID="Button3" runat="server" Text="取消" OnClick="Button3_Click1" />
</asp:Panel>
<asp:Label ID="Label3" runat="server" />
</form>
</body>
</html>
