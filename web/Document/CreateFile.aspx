<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_CreateFile" %>
<html>
<head runat="server"><title>添加文件</title></head>
<body>
<form id="form1" runat="server">
<asp:Menu ID="Menu1" runat="server" Orientation="Horizontal" OnMenuItemClick="Menu1_MenuItemClick">
<Items><asp:MenuItem Text="基本信息" Value="0" /><asp:MenuItem Text="扩展属性" Value="1" /><asp:MenuItem Text="确认" Value="2" /></Items>
</asp:Menu>
<asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
<asp:View ID="View1" runat="server">
<div>文件 <asp:FileUpload ID="FileUpload1" runat="server" /></div>
<div>文件名称 <input id="mytext" runat="server" type="text" /></div>
<div>文件编号 <asp:TextBox ID="TextBox9" runat="server" Enabled="false" /> <asp:CheckBox ID="chk_fileno" runat="server" Text="手工编号" AutoPostBack="true" OnCheckedChanged="chk_fileno_OnCheckedChanged" /> <asp:TextBox ID="txt_newIntnum" runat="server" style="display:none" /> <asp:Button ID="Button1" runat="server" Text="新编号" OnClick="Button1_Click" /></div>
<div>保存方式 <input id="Radio1" runat="server" type="radio" name="saveway" value="database" onserverchange="Radio1_ServerChange" />数据库
<input id="Radio2" runat="server" type="radio" name="saveway" value="ftp" onserverchange="Radio2_ServerChange" />FTP
<input id="Radio3" runat="server" type="radio" name="saveway" value="folder" onserverchange="Radio3_ServerChange" />文件夹</div>
<div>版本 <asp:TextBox ID="TextBox12" runat="server" /> 类别 <asp:TextBox ID="txtTreeName" runat="server" ReadOnly="true" /></div>
<div>部门 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
编制人 <asp:DropDownList ID="dpdpeople" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpdpeople_SelectedIndexChanged" />
创建人 <asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" /></div>
<div>文件状态 <asp:DropDownList ID="dpdfilestate" runat="server"><asp:ListItem>临时文件</asp:ListItem><asp:ListItem>待审核文件</asp:ListItem><asp:ListItem>待批准文件</asp:ListItem><asp:ListItem>待发送文件</asp:ListItem></asp:DropDownList></div>
<div>审核人 <asp:TextBox ID="txt_checker_name" runat="server" /> <asp:Button ID="btn_checker" runat="server" Text="选择审核人" OnClick="btn_checker_Click" />
批准人 <asp:TextBox ID="txt_approver_name" runat="server" /> <asp:Button ID="btn_approver" runat="server" Text="选择批准人" OnClick="btn_approver_Click" />
<asp:TextBox ID="txt_checker" runat="server" style="display:none" /><asp:TextBox ID="txt_approver" runat="server" style="display:none" /></div>
<div id="menu3" runat="server" visible="false">
<asp:Label ID="lbl_checker" runat="server" /> <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
<asp:RadioButton ID="radiob1" runat="server" GroupName="order" Text="序列" AutoPostBack="true" OnCheckedChanged="radiob1_CheckedChanged" />
<asp:RadioButton ID="radiob2" runat="server" GroupName="order" Text="并列" AutoPostBack="true" OnCheckedChanged="radiob2_CheckedChanged" />
<asp:TextBox ID="txb_checker" runat="server" /><asp:TextBox ID="txb_selectedUsers" runat="server" style="display:none" />
<asp:DataList ID="DataList2" runat="server"><ItemTemplate><asp:CheckBox ID="chk_selectUser" runat="server" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") + " " + Eval("dept") %>' AutoPostBack="true" OnCheckedChanged="chk_selectUser_CheckedChanged" /></ItemTemplate></asp:DataList>
<asp:Button ID="btn_set" runat="server" Text="确定" OnClick="btn_set_Click" /> <asp:Button ID="btn_reset" runat="server" Text="重选" OnClick="btn_reset_Click" />
</div>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" />
<div>发送人 <asp:DropDownList ID="dpdsend" runat="server" /> 修改批准人 <asp:DropDownList ID="dpdupdate" runat="server" />
销毁批准人 <asp:DropDownList ID="dpdDel" runat="server" /> 借阅批准人 <asp:DropDownList ID="dpdlend" runat="server" /></div>
<div>关键词 <asp:TextBox ID="txtkeyword" runat="server" /> 备注 <asp:TextBox ID="txt_note" runat="server" TextMode="MultiLine" /></div>
<div>禁止阅读的用户 <asp:TextBox ID="txt_userlist" runat="server" />
<asp:DataList ID="DataList1" runat="server" RepeatColumns="5"><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") %>' AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" /></ItemTemplate></asp:DataList>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" /></div>
</asp:View>
<asp:View ID="View2" runat="server">
<div><asp:Label ID="lbl11_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar11" runat="server" /><asp:DropDownList ID="dpd_11" runat="server" /></div>
<div><asp:Label ID="lbl22_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar22" runat="server" /><asp:DropDownList ID="dpd_22" runat="server" /></div>
<div><asp:Label ID="lbl33_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar33" runat="server" /><asp:DropDownList ID="dpd_33" runat="server" /></div>
<div><asp:Label ID="lbl44_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar44" runat="server" /><asp:DropDownList ID="dpd_44" runat="server" /></div>
<div><asp:Label ID="lbl55_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar55" runat="server" /><asp:DropDownList ID="dpd_55" runat="server" /></div>
<div><asp:Label ID="lbl66_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar66" runat="server" /><asp:DropDownList ID="dpd_66" runat="server" /></div>
<div><asp:Label ID="lbl77_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar77" runat="server" /><asp:DropDownList ID="dpd_77" runat="server" /></div>
<div><asp:Label ID="lbl88_showname" runat="server" Visible="false" /> <asp:TextBox ID="txt_nvarchar88" runat="server" /><asp:DropDownList ID="dpd_88" runat="server" /></div>
<div id="date_11" runat="server"><asp:Label ID="lbldate1_showname" runat="server" Visible="false" /> <input id="txtD1" runat="server" type="text" /></div>
<div id="date_22" runat="server"><asp:Label ID="lbldate2_showname" runat="server" Visible="false" /> <input id="txtD2" runat="server" type="text" /></div>
</asp:View>
<asp:View ID="View3" runat="server">
<div>文件名称 <asp:Label ID="lbl_fname" runat="server" /></div>
</asp:View>
</asp:MultiView>
<div><asp:CheckBox ID="chk_email" runat="server" Text="同时发送邮件" />
<asp:Button ID="Button3" runat="server" Text="创建" OnClick="Button3_Click" /> <asp:Button ID="Button4" runat="server" Text="关闭" OnClick="Button4_Click" /></div>
<asp:Label ID="lblState" runat="server" />
</form>
</body>
</html>
