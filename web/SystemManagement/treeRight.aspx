<%@ Page Language="C#" %>
<script runat="server">
    // 文件类别树:点击类别打开该类别各角色的权限(updatefmqx.aspx?id=类别编号)
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null) { Response.Redirect("../relogin.aspx"); return; }
        LDBcon.get2(TreeView1, "select distinct fatherTreeName,fatherTreeid,treeName,treeid,orderid from vttree order by orderid", "K0", "updatefmqx.aspx", "homeRight");
        TreeView1.ExpandAll();
    }
</script>
<html>
<body>
<form id="form1" runat="server">
<b>类别权限</b>
<asp:TreeView ID="TreeView1" runat="server" />
</form>
</body>
</html>
