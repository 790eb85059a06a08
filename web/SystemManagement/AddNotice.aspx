<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="SystemManagement_AddNotice" %>
<%@ Register Assembly="FredCK.FCKeditorV2" Namespace="FredCK.FCKeditorV2" TagPrefix="FCKeditorV2" %>
<html>
<head id="Head1" runat="server"><title>公告</title></head>
<body>
<form id="form1" runat="server">
主题 <asp:TextBox ID="TextBox1" runat="server" /><br />
创建人 <asp:TextBox ID="TextBox2" runat="server" /><br />
创建日期 <input type="text" id="txtD1" runat="server" /> 过期日期 <input type="text" id="txtD2" runat="server" /><br />
<FCKeditorV2:FCKeditor ID="FCKeditor1" runat="server" /><br />
<asp:Label ID="lblstate" runat="server" />
<asp:Button ID="Button1" runat="server" Text="添加" OnClick="Button1_Click" />
<asp:Button ID="Button3" runat="server" Text="修改" OnClick="Button3_Click" />
<asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" />
</form>
</body>
</html>
