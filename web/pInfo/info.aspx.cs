/*
 * Shows a signed-in user's profile from vtUser and lets them edit the phone number, the remindM
 * value and the name of their top-level folder, or create that folder. The top-level folder is the
 * pfolder row with tops=1 owned by the login id. Page_Load reads it on first load and disables
 * Button3 when it already exists, while Button3_Click inserts it when it is missing. dataBind
 * fills the read-only labels, and every handler builds its SQL from the session login id and runs
 * it through LDBcon.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class pInfo_info : System.Web.UI.Page
{
    /// <summary>
    /// Same quote doubling as the other pages: each ' becomes '' and null becomes empty.
    /// </summary>
    private static string safeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                Response.Redirect("../relogin.aspx");
                return;
            }
            string tmpLoginId = Session["loginID"].ToString();
            lbl_pRoot.Text = LDBcon.comClassRetStr("select foldername from pfolder where ownerloginid='" + tmpLoginId + "' and tops=1", "foldername");
            string sql = "select folderid from pfolder where tops=1 and ownerloginid='" + tmpLoginId + "'";
            // When the top-level folder exists, its path is shown and the create button is
            // disabled, so the folder cannot be created a second time from this page.
            if (LDBcon.checkexit(sql))
            {
                lbl_ftpRoot.Text = LDBcon.comClassRetStr("select fPath from pfolder where tops=1 and ownerLoginid='" + tmpLoginId + "'", "fpath");
                Button3.Enabled = false;
            }
            else
            {
                lbl_ftpRoot.Enabled = true;
            }
            // Profile loading errors are swallowed, and the labels then keep whatever text they
            // already had.
            try
            {
                dataBind();
            }
            catch
            {
            } 
        }

    }

    /// <summary>
    /// Reads the user's vtUser row with a data reader and copies its columns into labels and
    /// inputs. If several rows match, the last one read wins, and if none match the controls stay
    /// unchanged.
    /// </summary>
    protected void dataBind()
    {
        string tmpLoginId = "";

        if (Session["loginid"] != null)
        {
            tmpLoginId = Session["loginID"].ToString();
        }
        SqlConnection conn = LDBcon.getcon();
        SqlCommand comm = conn.CreateCommand();
        comm.CommandText = "select * from vtUser where loginId='" + tmpLoginId + "'";
        conn.Open();
        SqlDataReader sdr = comm.ExecuteReader();
        while (sdr.Read())
        {

            Label1.Text = Convert.ToString(sdr["Uname"]);
            Label2.Text = Convert.ToString(sdr["company"]);
            Label3.Text = Convert.ToString(sdr["dept"]);
            Label4.Text = Convert.ToString(sdr["duty"]);
            txt_tel.Value = Convert.ToString(sdr["phone"]).Trim();
            Label5.Text = Convert.ToString(sdr["Email"]);
            Label8.Text = Convert.ToString(sdr["RoleName"]);
            Label9.Text = Convert.ToString(sdr["state"]);
            Label10.Text = Convert.ToString(sdr["approverYes"]);
            TextBox1.Text = Convert.ToString(sdr["remindM"]).Trim();

        }
        sdr.Close();
        conn.Close();
        // state and approverYes arrive as text such as True or False. Lowercasing and comparing
        // with true maps True to the normal and yes words, and anything else, including the empty
        // text of a null, to the disabled and no words.
        Label9.Text = Label9.Text.Trim().ToLower() == "true" ? "正常" : "停用";
        Label10.Text = Label10.Text.Trim().ToLower() == "true" ? "是" : "否";
    }
    /// <summary>
    /// Updates the phone only when the box is not empty. A failed update is swallowed, and lbl_tel
    /// then shows no message.
    /// </summary>
    protected void btnTel_Click(object sender, EventArgs e)
    {
        string tmpLoginId = "";

        if (Session["loginid"] != null)
        {
            tmpLoginId = Session["loginID"].ToString();
        }
        string strSql = "";
        if (txt_tel.Value.Trim() != "")
        {
            strSql = "update vtuser set phone='" + safeSql(txt_tel.Value.Trim()) + "' where loginid='" + tmpLoginId + "'";
            try
            {
                LDBcon.executeQry(strSql);
                lbl_tel.Text = "修改成功！";
            }
            catch
            {
            }
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string tmpLoginId = "";
        if (Session["loginid"] != null)
        {
            tmpLoginId = Session["loginID"].ToString();
        }

        string strSql = "";
        decimal remindM;
        if (decimal.TryParse(TextBox1.Text.Trim(), out remindM))
        {
            // TryParse uses the current culture, but the value is written with the invariant
            // culture, so the SQL literal always uses a dot. Under a comma-decimal culture, for
            // example, 2,5 parses to 2.5 and is written as 2.5. Text that does not parse changes
            // nothing and shows no message.
            strSql = "update vtuser set remindM=" + remindM.ToString(System.Globalization.CultureInfo.InvariantCulture) + " where loginid='" + tmpLoginId + "'";
            try
            {
                LDBcon.executeQry(strSql);
                lbl_msg.Text = "修改成功！";
            }
            catch
            {
            }
        }
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        string loginId = "";
        if (Session["loginid"] != null)
        {
            loginId = Session["loginID"].ToString();

          // This write has no try, so a database error here propagates out of the handler
          // unhandled.
          LDBcon.executeQry("update pfolder set foldername='" + safeSql(lbl_pRoot.Text.Trim()) + "' where ownerloginid='" + loginId + "' and tops=1");
            lbl_pRootState.Text = "修改成功！";
            lbl_pRootState.Visible = true;
        }
    }
    /// <summary>
    /// Creates the user's top-level pfolder row when none exists yet.
    /// </summary>
    protected void Button3_Click(object sender, EventArgs e)
    {
        string tmpLoginId = "";
        if (Session["loginid"] != null)
        {
            tmpLoginId = Session["loginID"].ToString();
        }
        try
        {
            string sql = "select folderid from pfolder where tops=1 and ownerloginid='" + tmpLoginId + "'";
            LDBcon.comClassRetStr("select uname from vtUser where loginid='" + tmpLoginId + "'", "uname");
            // The new folder path is the users directory plus the login id, so login abc gives
            // ../users/abc. cdate is today's date in the current culture's short date pattern.
            string neFpath = "../users/" + tmpLoginId;
            if (!LDBcon.checkexit(sql))
            {

                sql = "insert into pfolder (foldername,ownerloginid,saveWay,fpath,cdate,tops) values ('" + safeSql(lbl_ftpRoot.Text.Trim()) + "','" + tmpLoginId + "','folder','" + neFpath + "','" + DateTime.Now.Date.ToShortDateString() + "',1)";
                // Insert errors are swallowed here. The outer success message is therefore shown
                // unless the existence check throws, and it is also shown when the folder already
                // existed and nothing was inserted.
                try
                {
                    LDBcon.executeQry(sql);
                }
                catch
                {
                }
            }
            lbl_ftpRootState.Text = "创建成功";
            lbl_ftpRootState.Visible = true;
        }
        catch
        {
            lbl_ftpRootState.Text = "创建失败";
            lbl_ftpRootState.Visible = true;
        }
    }
}
