using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// 修改申请(updateApp.aspx?id=类别编号)与销毁申请(toDel.aspx?id=类别编号),由appleft.aspx的类别树打开:
/// 列出该类别的已归档文件,勾选后写入fileApp(lenderState为修改或销毁,state为待批),
/// 审批人取文件的修改批准人(updateapprover)或销毁批准人(delapprover).
/// </summary>
public partial class myApp_updateApp : System.Web.UI.Page
{
    private bool isDel
    {
        get { return Request.Path.EndsWith("toDel.aspx", StringComparison.OrdinalIgnoreCase); }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        if (!IsPostBack)
        {
            int treeId;
            int.TryParse(Request.QueryString["id"], out treeId);
            lbl_title.Text = isDel ? "销毁申请" : "修改申请";
            SqlDataSource1.SelectParameters["treeid"].DefaultValue = treeId.ToString();
            GridView1.DataBind();
        }
    }

    protected string GetUname(object o)
    {
        return Convert.ToString(DBHelper.GetScalar("select uname from vtUser where loginid=@loginid", new SqlParameter("@loginid", Convert.ToString(o)))).Trim();
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        string loginid = Session["loginid"].ToString();
        string lenderState = isDel ? "销毁" : "修改";
        int success = 0;
        SqlConnection con = LDBcon.getcon();
        try
        {
            con.Open();
            foreach (GridViewRow row in GridView1.Rows)
            {
                CheckBox chk = row.FindControl("chk_id") as CheckBox;
                if (!chk.Checked)
                    continue;
                SqlCommand cmd = new SqlCommand("select fileno,fname," + (isDel ? "delapprover" : "updateapprover") + " as approver from vtFile where id=@id and fileState='已归档文件'", con);
                cmd.Parameters.AddWithValue("@id", chk.ToolTip);
                string fileno = "", fname = "", approver = "";
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    fileno = dr["fileno"].ToString().Trim();
                    fname = dr["fname"].ToString().Trim();
                    approver = dr["approver"].ToString().Trim();
                }
                dr.Close();
                cmd = new SqlCommand("insert into fileApp (fileno,fname,lenderid,approverid,state,lenderState,lendReason,cdate) values (@fileno,@fname,@lenderid,@approverid,'待批',@lenderState,@reason,@cdate)", con);
                cmd.Parameters.AddWithValue("@fileno", fileno);
                cmd.Parameters.AddWithValue("@fname", fname);
                cmd.Parameters.AddWithValue("@lenderid", loginid);
                cmd.Parameters.AddWithValue("@approverid", approver);
                cmd.Parameters.AddWithValue("@lenderState", lenderState);
                cmd.Parameters.AddWithValue("@reason", TextBox1.Text.Trim());
                cmd.Parameters.AddWithValue("@cdate", DateTime.Now.ToString());
                cmd.ExecuteNonQuery();
                success++;
            }
        }
        finally
        {
            con.Close();
        }
        Label1.Text = "提示：成功提交:" + success + " 份";
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", "<script>window.parent['homeLeft'].location='appleft.aspx?a=0'</script>", false);
    }
}
