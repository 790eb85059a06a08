<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_folderMgt" %>
<html>
<head><title>添加类别</title></head>
<body>
<form id="form1" runat="server">
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" SelectCommand="select loginid, uname from vtUser where state=1 order by dept" />
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:vtPdmConnectionString %>" SelectCommand="select loginid, uname from vtUser where approverYes=1" />
类别名称 <asp:TextBox ID="txt_treeName" runat="server" /> 文件夹名称 <asp:TextBox ID="txt_folder" runat="server" /><br />
编号规则 <asp:TextBox ID="txt_fc" runat="server" /> (如 HT-$getid(3)$) 当前序号 <asp:TextBox ID="txt_intnum" runat="server" /><br />
审核人 <asp:DropDownList ID="dpd_checker" runat="server" DataSourceID="SqlDataSource1" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList>
批准人 <asp:DropDownList ID="dpd_approver" runat="server" DataSourceID="SqlDataSource1" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList>
发送人 <asp:DropDownList ID="dpd_sender" runat="server" DataSourceID="SqlDataSource1" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList><br />
借阅批准人 <asp:DropDownList ID="dpd_lendapprover" runat="server" DataSourceID="SqlDataSource2" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList>
修改批准人 <asp:DropDownList ID="dpd_updateapprover" runat="server" DataSourceID="SqlDataSource2" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList>
销毁批准人 <asp:DropDownList ID="dpd_delapprover" runat="server" DataSourceID="SqlDataSource2" DataTextField="uname" DataValueField="loginid" AppendDataBoundItems="true"><asp:ListItem /></asp:DropDownList><br />
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
<asp:Label ID="lblState" runat="server" ForeColor="Red" />
</form>
</body>
</html>
