<%@ Page Language="C#" AutoEventWireup="true" Inherits="SystemManagement_add_user_adds" %>
<html>
<head><title>新建自定义字段</title></head>
<body>
<form id="form1" runat="server">
字段名称<asp:TextBox ID="txt_name" runat="server" /><br />
对应字段<asp:DropDownList ID="dpd_zd" runat="server">
<asp:ListItem>nvarchar1</asp:ListItem><asp:ListItem>nvarchar2</asp:ListItem><asp:ListItem>nvarchar3</asp:ListItem><asp:ListItem>nvarchar4</asp:ListItem>
<asp:ListItem>nvarchar5</asp:ListItem><asp:ListItem>nvarchar6</asp:ListItem><asp:ListItem>nvarchar7</asp:ListItem><asp:ListItem>nvarchar8</asp:ListItem>
<asp:ListItem>date1</asp:ListItem><asp:ListItem>date2</asp:ListItem>
</asp:DropDownList><br />
枚举<asp:DropDownList ID="dpd_yes" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpd_yes_SelectedIndexChanged">
<asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem>
</asp:DropDownList>
<asp:DropDownList ID="dpd_mj" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpd_mj_SelectedIndexChanged" />
默认值<asp:DropDownList ID="dpd_mjvalue" runat="server" /><br />
<asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
<asp:Button ID="btn_reset" runat="server" Text="重置" OnClick="btn_reset_Click" />
<asp:Label ID="lblState" runat="server" ForeColor="Red" />
</form>
</body>
</html>
