<%@ Page Language="C#" AutoEventWireup="true" Inherits="Document_updateVer" %>
<html>
<head><title>上传新版本</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<div>文件编号 <asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" /> 文件名称 <asp:TextBox ID="TextBox2" runat="server" /></div>
<div>原版本 <asp:TextBox ID="TxtOldVer" runat="server" ReadOnly="true" /> 新版本 <asp:TextBox ID="TextBox3" runat="server" /> 修改人 <asp:TextBox ID="TxtPeople2" runat="server" ReadOnly="true" />
<asp:DropDownList ID="DropDownList1" runat="server" /></div>
<div>新文件 <input id="File1" runat="server" type="file" /> <asp:CheckBox ID="chk_sameName" runat="server" Text="允许文件名不同" /></div>
<div><asp:CheckBox ID="chk_saveOld" runat="server" Text="不保留旧版本" /> <asp:CheckBox ID="chk_EAYes" runat="server" Text="重新审批" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" />
<asp:DropDownList ID="dpdfilestate" runat="server"><asp:ListItem>待审核文件</asp:ListItem><asp:ListItem>待批准文件</asp:ListItem><asp:ListItem>待发送文件</asp:ListItem></asp:DropDownList></div>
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
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="System.Data.SqlClient" />
<div>修改说明 <asp:TextBox ID="TxtMemo" runat="server" TextMode="MultiLine" /></div>
<asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /> <asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" />
<asp:Label ID="Label1" runat="server" Visible="false" />
</form>
</body>
</html>
