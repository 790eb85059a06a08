<%@ Page Language="C#" AutoEventWireup="true" Inherits="myWorks_sendFile" %>
<html>
<head><title>文件发送</title>
<script type="text/javascript">
function openw(u, w, h) { window.open(u, '', 'width=' + w + ',height=' + h + ',resizable=yes,scrollbars=yes'); return false; }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<%-- the empty grid of a user without the right binds this (Mono runs an empty SelectCommand instead of returning no rows) --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" SelectCommand="select id from vtFile where 1=0" />
<asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
 OnDataBound="GridView1_DataBound" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBox2" runat="server" AutoPostBack="true" ValidationGroup='<%# Eval("id") %>' OnCheckedChanged="CheckBox2_CheckedChanged" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="文件编号"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' style="display:none" /><%# Eval("fileno") %></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="文件名称"><ItemTemplate><a href="#" onclick="<%# getUrl(Eval("fileno")) %>"><%# Eval("fname") %></a></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="version" HeaderText="版本" />
<asp:BoundField DataField="people" HeaderText="编制人" />
<asp:BoundField DataField="fileState" HeaderText="状态" />
<asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:yyyy-MM-dd}" />
</Columns>
</asp:GridView>
<asp:Button ID="Button5" runat="server" Text="发送" OnClick="Button5_Click" /> <asp:Label ID="Label7" runat="server" />
<asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundField DataField="Fileno" HeaderText="文件编号" />
<asp:BoundField DataField="Fname" HeaderText="文件名称" />
<asp:BoundField DataField="Version" HeaderText="版本" />
</Columns>
</asp:GridView>
<asp:Panel ID="Panel1" runat="server" Visible="false">
<asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
<asp:Label ID="lbl_topic" runat="server" Text="文件发送第一步：填写相关信息" />
<asp:Panel ID="panel_file" runat="server">
留言：<asp:TextBox ID="TextBox2" runat="server" TextMode="MultiLine" /> <asp:TextBox ID="txtyc" runat="server" style="display:none" /><br />
<asp:CheckBox ID="Checkbox1" runat="server" Text="到期时间" /> <input id="txtD1" runat="server" type="text" />
<asp:DropDownList ID="dropd_h" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>01</asp:ListItem><asp:ListItem>02</asp:ListItem><asp:ListItem>03</asp:ListItem><asp:ListItem>04</asp:ListItem><asp:ListItem>05</asp:ListItem><asp:ListItem>06</asp:ListItem><asp:ListItem>07</asp:ListItem><asp:ListItem>08</asp:ListItem><asp:ListItem>09</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>16</asp:ListItem><asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem></asp:DropDownList>:<asp:DropDownList ID="dropd_m" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>45</asp:ListItem><asp:ListItem>59</asp:ListItem></asp:DropDownList>:<asp:DropDownList ID="dropd_s" runat="server"><asp:ListItem>00</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>45</asp:ListItem><asp:ListItem>59</asp:ListItem></asp:DropDownList><br />
<asp:CheckBox ID="chk_prints" runat="server" Text="允许打印" /> <asp:CheckBox ID="chk_downloads" runat="server" Text="允许下载" />
</asp:Panel>
<asp:Panel ID="panel_receiver" runat="server" Visible="false">
<asp:CheckBox ID="chk_group" runat="server" Text="按组别" /> <asp:DropDownList ID="drop_receiver_group" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drop_receiver_group_SelectedIndexChanged" />
<asp:SqlDataSource ID="SqlDataSource22" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView22" runat="server" DataSourceID="SqlDataSource22" AutoGenerateColumns="false">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="chk_22" runat="server" AutoPostBack="true" OnCheckedChanged="chk_22_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="chk_sysUser" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="Uname" HeaderText="姓名" />
<asp:BoundField DataField="dept" HeaderText="部门" />
</Columns>
</asp:GridView>
<asp:Button ID="Button11" runat="server" Text="添加 &gt;&gt;" OnClick="Button11_Click" /> <asp:Button ID="Button22" runat="server" Text="&lt;&lt; 移除" OnClick="Button22_Click" />
<asp:SqlDataSource ID="SqlDataSource11" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" />
<asp:GridView ID="GridView11" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="chk_11" runat="server" AutoPostBack="true" OnCheckedChanged="chk_11_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="chk_user" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="Uname" HeaderText="接收人" />
<asp:BoundField DataField="dept" HeaderText="部门" />
</Columns>
</asp:GridView>
</asp:Panel>
<asp:CheckBox ID="CheckBox3" runat="server" Text="发送系统消息" Checked="true" AutoPostBack="true" OnCheckedChanged="CheckBox3_CheckedChanged" />
<asp:CheckBox ID="CheckBox4" runat="server" Text="发送邮件" AutoPostBack="true" OnCheckedChanged="CheckBox4_CheckedChanged" /><br />
<asp:Button ID="Button2" runat="server" Text="上一步" Visible="false" OnClick="Button2_Click" />
<asp:Button ID="Button3" runat="server" Text="下一步" OnClick="Button3_Click" />
<asp:Button ID="Button1" runat="server" Text="发送" Enabled="false" OnClick="Button1_Click1" />
<asp:Button ID="Button4" runat="server" Text="取消" OnClick="Button4_Click" />
<asp:Label ID="Label3" runat="server" />
</asp:Panel>
</form>
</body>
</html>
