<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_pfileToDoc" %>
<html>
<head id="Head1" runat="server"><title>转为受控文件</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Menu ID="Menu1" runat="server" Orientation="Horizontal" OnMenuItemClick="Menu1_MenuItemClick">
  <Items><asp:MenuItem Text="基本信息" Value="0" /><asp:MenuItem Text="自定义字段" Value="1" /><asp:MenuItem Text="状态" Value="2" /></Items>
</asp:Menu>
<asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
<asp:View ID="View1" runat="server">
<table><tr><td valign="top">
<asp:TreeView ID="TreeView1" runat="server" ExpandDepth="1" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
</td><td valign="top">
类别: <asp:TextBox ID="txtTreeName" runat="server" ReadOnly="true" /><asp:Label ID="Label2" runat="server" Visible="false" /><br />
文件名称: <input type="text" id="mytext" runat="server" /><br />
文件编号: <asp:TextBox ID="TextBox9" runat="server" Enabled="false" /><asp:CheckBox ID="chk_fileno" runat="server" Text="自行编号" AutoPostBack="true" OnCheckedChanged="chk_fileno_OnCheckedChanged" />
<asp:Button ID="Button1" runat="server" Text="重新编号" OnClick="Button1_Click" /><asp:TextBox ID="txt_newIntnum" runat="server" Visible="false" /><br />
版本: <asp:TextBox ID="TextBox12" runat="server" Text="1.0" /><br />
保存方式: <input type="radio" id="Radio1" name="saveway" runat="server" />数据库 <input type="radio" id="Radio2" name="saveway" runat="server" />FTP <input type="radio" id="Radio3" name="saveway" runat="server" />文件夹<br />
创建人: <asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" /><br />
部门: <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
负责人: <asp:DropDownList ID="dpdpeople" runat="server" OnSelectedIndexChanged="dpdpeople_SelectedIndexChanged" /><br />
文件状态: <asp:DropDownList ID="dpdfilestate" runat="server">
  <asp:ListItem Value="临时文件" Text="临时文件" /><asp:ListItem Value="待审核文件" Text="待审核文件" /><asp:ListItem Value="待批准文件" Text="待批准文件" /><asp:ListItem Value="待发送文件" Text="待发送文件" />
</asp:DropDownList><br />
审核人: <asp:TextBox ID="txt_checker_name" runat="server" ReadOnly="true" /><asp:TextBox ID="txt_checker" runat="server" /><asp:Button ID="btn_checker" runat="server" Text="选择" OnClick="btn_checker_Click" /><br />
批准人: <asp:TextBox ID="txt_approver_name" runat="server" ReadOnly="true" /><asp:TextBox ID="txt_approver" runat="server" /><asp:Button ID="btn_approver" runat="server" Text="选择" OnClick="btn_approver_Click" /><br />
发送人: <asp:DropDownList ID="dpdsend" runat="server" /> 修改批准人: <asp:DropDownList ID="dpdupdate" runat="server" /><br />
销毁批准人: <asp:DropDownList ID="dpdDel" runat="server" /> 借阅批准人: <asp:DropDownList ID="dpdlend" runat="server" /><br />
关键字: <asp:TextBox ID="txtkeyword" runat="server" /><br />
备注: <asp:TextBox ID="txt_note" runat="server" TextMode="MultiLine" /><br />
<div id="menu3" runat="server" visible="false">
  选择<asp:Label ID="lbl_checker" runat="server" />: <asp:ImageButton ID="ImageButton3" runat="server" AlternateText="取消" OnClick="ImageButton1_Click" /><br />
  <asp:RadioButton ID="radiob1" runat="server" GroupName="chain" Text="串行" AutoPostBack="true" OnCheckedChanged="radiob1_CheckedChanged" />
  <asp:RadioButton ID="radiob2" runat="server" GroupName="chain" Text="并行" AutoPostBack="true" OnCheckedChanged="radiob2_CheckedChanged" /><br />
  <asp:TextBox ID="txb_checker" runat="server" ReadOnly="true" /><asp:TextBox ID="txb_selectedUsers" runat="server" />
  <asp:DataList ID="DataList2" runat="server" RepeatColumns="4">
    <ItemTemplate><asp:CheckBox ID="chk_selectUser" runat="server" AutoPostBack="true" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") %>' OnCheckedChanged="chk_selectUser_CheckedChanged" /></ItemTemplate>
  </asp:DataList>
  <asp:Button ID="btn_set" runat="server" Text="确定" OnClick="btn_set_Click" /><asp:Button ID="btn_reset" runat="server" Text="重置" OnClick="btn_reset_Click" />
</div>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="System.Data.SqlClient" />
</td></tr></table>
</asp:View>
<asp:View ID="View2" runat="server">
<asp:Label ID="lbl11_showname" runat="server" Visible="false" />
<span id="nvarchar_1" runat="server"><asp:TextBox ID="txt_nvarchar11" runat="server" Visible="false" /><asp:DropDownList ID="dpd_11" runat="server" Visible="false" /></span><span id="nvarchar_11" runat="server"></span><br />
<asp:Label ID="lbl22_showname" runat="server" Visible="false" />
<span id="nvarchar_2" runat="server"><asp:TextBox ID="txt_nvarchar22" runat="server" Visible="false" /><asp:DropDownList ID="dpd_22" runat="server" Visible="false" /></span><span id="nvarchar_22" runat="server"></span><br />
<asp:Label ID="lbl33_showname" runat="server" Visible="false" />
<span id="nvarchar_3" runat="server"><asp:TextBox ID="txt_nvarchar33" runat="server" Visible="false" /><asp:DropDownList ID="dpd_33" runat="server" Visible="false" /></span><span id="nvarchar_33" runat="server"></span><br />
<asp:Label ID="lbl44_showname" runat="server" Visible="false" />
<span id="nvarchar_4" runat="server"><asp:TextBox ID="txt_nvarchar44" runat="server" Visible="false" /><asp:DropDownList ID="dpd_44" runat="server" Visible="false" /></span><span id="nvarchar_44" runat="server"></span><br />
<asp:Label ID="lbl55_showname" runat="server" Visible="false" />
<span id="nvarchar_5" runat="server"><asp:TextBox ID="txt_nvarchar55" runat="server" Visible="false" /><asp:DropDownList ID="dpd_55" runat="server" Visible="false" /></span><span id="nvarchar_55" runat="server"></span><br />
<asp:Label ID="lbl66_showname" runat="server" Visible="false" />
<span id="nvarchar_6" runat="server"><asp:TextBox ID="txt_nvarchar66" runat="server" Visible="false" /><asp:DropDownList ID="dpd_66" runat="server" Visible="false" /></span><span id="nvarchar_66" runat="server"></span><br />
<asp:Label ID="lbl77_showname" runat="server" Visible="false" />
<span id="nvarchar_7" runat="server"><asp:TextBox ID="txt_nvarchar77" runat="server" Visible="false" /><asp:DropDownList ID="dpd_77" runat="server" Visible="false" /></span><span id="nvarchar_77" runat="server"></span><br />
<asp:Label ID="lbl88_showname" runat="server" Visible="false" />
<span id="nvarchar_8" runat="server"><asp:TextBox ID="txt_nvarchar88" runat="server" Visible="false" /><asp:DropDownList ID="dpd_88" runat="server" Visible="false" /></span><span id="nvarchar_88" runat="server"></span><br />
<span id="date_11" runat="server" visible="false"><asp:Label ID="lbldate1_showname" runat="server" Visible="false" />
<span id="date_1" runat="server"><input type="text" id="txtD1" runat="server" /></span></span><br />
<span id="date_22" runat="server" visible="false"><asp:Label ID="lbldate2_showname" runat="server" Visible="false" />
<span id="date_2" runat="server"><input type="text" id="txtD2" runat="server" /></span></span><br />
</asp:View>
<asp:View ID="View3" runat="server">
</asp:View>
</asp:MultiView>
<asp:Label ID="lblState" runat="server" /><br />
<asp:CheckBox ID="chk_email" runat="server" Text="同时发送邮件" />
<asp:Button ID="Button3" runat="server" Text="保存" OnClick="Button3_Click1" />
<asp:Button ID="Button4" runat="server" Text="关闭" OnClick="Button4_Click" />
</form>
</body>
</html>
