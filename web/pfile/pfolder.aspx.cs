/*
 * Shows one folder and its direct child folders, lets the user create subfolders under it, and
 * deletes empty folders. The current folder id comes from the query string on first load and is
 * kept in Label2, which every query, insert and rebind reads. New names are all checked before any
 * is created, then each gets a directory on disk and a pFolder row. Deletion runs three deletes in
 * one transaction. After each change both grids are rebound and the parent frame's left pane is
 * reloaded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class pfile_pfolder : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login the user is redirected, and Redirect ends the request, so nothing below
        // runs.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }

        // Only the first load reads the query string; on postbacks Label2 keeps the id through
        // view state.
        if (!IsPostBack)
        {
            if(Request.QueryString["id"] == null)
            {
                return;
            }

            long folderId;
            // A missing or non-numeric id returns before Label2 is set, so the labels and grids
            // stay empty.
            if (!long.TryParse(Request.QueryString["id"].ToString().Trim(), out folderId))
            {
                return;
            }
            
            this.Label2.Text = Request.QueryString["id"].ToString().Trim();

            
            // Label1 shows the folder's name looked up from the numeric id text.
            this.Label1.Text = LDBcon.comClassRetStr("select foldername from pfolder where folderid=" + this.Label2.Text, "foldername");

            grid1Bind();
            grid2Bind();
        }
        // Pressing Enter in the form triggers btncjwj.
        this.Form.DefaultButton = "btncjwj";

    }

    protected void grid1Bind()
    {
        // GridView1 gets only the current folder's own row; GridView2 gets its direct children,
        // ordered by id.
        string str = @"SELECT [folderid], [folderName], [fatherFolderId], [ownerloginid], [fPath], [ftpPath], [cdate] FROM [pFolder] WHERE (([folderid] = '" + this.Label2.Text.Trim() + "'))";
        this.SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        this.SqlDataSource1.SelectCommand = str;
        this.GridView1.DataBind();
    }

    protected void grid2Bind()
    {
        string str = @"SELECT [folderid], [folderName], [fatherFolderId], [ownerloginid], [fPath], [ftpPath], [cdate] FROM [pFolder] WHERE ([fatherFolderId] ='" + this.Label2.Text.Trim() + "') ORDER BY [folderid] asc";
        
        this.SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        this.SqlDataSource2.SelectCommand = str;
        this.GridView2.DataBind();
    }
    
    /// <summary>
    /// Converts the bound value to text and returns the foldername stored for that id.
    /// </summary>
    public string GetFolderName(object o)
    {
        string strFolderNo = Convert.ToString(o);
        return LDBcon.comClassRetStr("select foldername from pfolder where folderid=" + strFolderNo, "foldername");
    }

    /// <summary>
    /// Clears the status text and hides the create panel.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        this.lbl_state.Text = "";
        this.mydiv1.Visible = false;
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        string strLoginID = "";
        string strFPath = "";
        string strFtppath = "";
        if (Session["loginid"] != null)
        {
            strLoginID = Session["loginid"].ToString().Trim();
        }
        else
        {
            this.lbl_state.Text = "您的会话已经过期！";
            return;
        }


        // treename holds comma-separated names; for example, "a, ,b" splits into three entries,
        // the blank one is skipped, and a and b are created.
        string strTreeName = Request.Form["treename"].ToString();
        string[] sArray = strTreeName.Split(',');
        bool bAble = false;
        // The first pass validates every name before anything is created, so one invalid name or a
        // name that already exists under this parent aborts the whole batch.
        for (int i = 0; i < sArray.Length; i++)
        {
            if (sArray[i].Trim() != "")
            {
                bAble = true;

                if (!isValidFolderName(sArray[i].Trim()))
                {
                    this.lbl_state.Text = "文件夹名称: " + sArray[i].Trim() + " 无效";
                    return;
                }

                string chkid = LDBcon.GetIdentity("select count(*) from pFolder where fatherFolderId=" + this.Label2.Text.Trim() + " and folderName='" + sArray[i].Trim().Replace("'", "''") + "'");
                if (chkid != "0")
                {
                    this.lbl_state.Text = "同层的文件夹名称: " + sArray[i].Trim() + " 已存在";
                    return;
                }
            }
        }

        // If every entry is blank, nothing is created and no message is shown.
        if (!bAble) return;
        

        
        

        try
        {
            for (int i = 0; i < sArray.Length; i++)
            {
                if (sArray[i].Trim() != "")
                {
                    // The disk path is the parent folder's path from getTotalPath_pfile, passed
                    // through addftpTail, with the name appended; the row stores only "/" plus the
                    // name.
                    strFPath = sysftp.addftpTail(commons.getTotalPath_pfile(this.Label2.Text.Trim(), "folder")) + sArray[i].Trim();

                    strFtppath = "/" + sArray[i].Trim();

                    // An existing directory is reused, so the row is still inserted.
                    if (!System.IO.Directory.Exists(Server.MapPath(strFPath)))
                    {
                        System.IO.Directory.CreateDirectory(Server.MapPath(strFPath));
                    }


                    //写入数据库
                    string strqry = "insert into pFolder (folderName,fatherFolderId,ownerloginid,fPath,cdate,saveWay) values ('{0}',{1},'{2}','{3}','{4}','{5}')";
                  
                    // Single quotes are doubled because the values are formatted straight into SQL
                    // literals.
                    object[] strvalQry = { sArray[i].Trim().Replace("'", "''"), this.Label2.Text.Trim(), strLoginID, strFtppath.Replace("'", "''"), DateTime.Now, "folder"};
                    LDBcon.executeQry(string.Format(strqry, strvalQry));
                   
                }
            }

            this.lbl_state.Text = "文件夹创建成功！";
        }
        catch (Exception ex)
        {
            // Names handled earlier in the loop stay created on disk and in the table.
            this.lbl_state.Text = "文件夹创建出错！";
        }

        // Rebinding runs even after an error, so the grids show whatever was inserted.
        grid1Bind();
        grid2Bind();


        // Reloads the left frame so its folder tree reflects the change.
        string str123 = "<script>window.parent['homeLeft'].location='myfileLeft.aspx?pg=2'</script>";

        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", str123, false);



    }

    protected void imgAddPfolder_Click(object sender, ImageClickEventArgs e)
    {
        this.mydiv1.Visible = true;
    }

    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        ImageButton ib = (ImageButton)sender;
        // CommandName carries the folder id; folders marked tops=1 are left alone without any
        // message.
        if (LDBcon.checkexit("select folderName from pfolder where folderid=" + ib.CommandName.Trim() + " and tops=1"))
        {
            return;
        }

        SqlConnection objConn = LDBcon.getcon();
        SqlCommand sqlcmd;
        SqlTransaction sqltran = null;
        try
        {
            objConn.Open();
            // The folder row, its pFolderPower rows and its pfile rows are removed together or not
            // at all.
            sqltran = objConn.BeginTransaction(IsolationLevel.Serializable);

            sqlcmd = new SqlCommand("delete from pFolder where folderid=" + ib.CommandName, objConn, sqltran);
            sqlcmd.ExecuteNonQuery();

            sqlcmd = new SqlCommand("delete from pFolderPower where folderid=" + ib.CommandName, objConn, sqltran);
            sqlcmd.ExecuteNonQuery();

            sqlcmd = new SqlCommand("delete from pfile where folderno=" + ib.CommandName, objConn, sqltran);
            sqlcmd.ExecuteNonQuery();

            sqltran.Commit();
        }
        catch (Exception ex)
        {
            // On failure the exception message is registered as a client block and the transaction
            // is rolled back; the grids are not rebound.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", ex.Message, false);
            sqltran.Rollback();
            return;
        }
        finally
        {
            objConn.Close();
        }



        grid1Bind();
        grid2Bind();

        string str123 = "<script>window.parent['homeLeft'].location='myfileLeft.aspx?pg=2'</script>";
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", str123, false);




    }

    /// <summary>
    /// A row's delete button is set visible here only when its folder has no child folders and no
    /// files.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        if (this.GridView1.Rows.Count != 0)
        {
            for (int i = 0; i < this.GridView1.Rows.Count; i++)
            {
                Label lb1 = (Label)this.GridView1.Rows[i].FindControl("Label1") as Label;
                if (this.exitFileOrFolder(lb1.Text.Trim()))
                {
                    ImageButton ib = (ImageButton)this.GridView1.Rows[i].FindControl("ImageButton2") as ImageButton;
                    ib.Visible = true;
                }

            }

        }
    }


    /// <summary>
    /// Same rule as GridView1, but for child rows; their button is ImageButton3.
    /// </summary>
    protected void GridView2_DataBound(object sender, EventArgs e)
    {
        if (this.GridView2.Rows.Count != 0)
        {
            for (int i = 0; i < this.GridView2.Rows.Count; i++)
            {
                Label lb1 = (Label)this.GridView2.Rows[i].FindControl("Label1") as Label;
                if (this.exitFileOrFolder(lb1.Text.Trim()))
                {
                    ImageButton ib = (ImageButton)this.GridView2.Rows[i].FindControl("ImageButton3") as ImageButton;
                    ib.Visible = true;
                }

            }

        }
    }

    /// <summary>
    /// Returns true only when both counts are "0", meaning no pFolder row has pid as its parent and
    /// no pfile row has pid as its folderno.
    /// </summary>
    protected bool exitFileOrFolder(string pid)
    {
        if (LDBcon.GetIdentity("select count(*) from pFolder where fatherFolderId=" + pid) == "0" && LDBcon.GetIdentity("select count(*) from pfile where folderno=" + pid) == "0")
        {
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// Hides the create panel.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        this.mydiv1.Visible = false;
    }

    /// <summary>
    /// Rebinds both grids from Label2 and reloads the left frame.
    /// </summary>
    protected void img_refresh_Click(object sender, ImageClickEventArgs e)
    {
        grid1Bind();
        grid2Bind();

        string str123 = "<Script> window.parent['homeLeft'].location='myfileLeft.aspx?pg=2'</Script>";

        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", str123, false);
    }

    /// <summary>
    /// Clears the status text only.
    /// </summary>
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        this.lbl_state.Text = "";
    }

    private bool isValidFolderName(string name)
    {
        // "." and ".." are rejected because they would resolve to an existing directory rather
        // than a new one.
        if (name == "." || name == "..")
        {
            return false;
        }
        // Also rejects any character that is invalid in a file name, for example "a*b".
        return name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
    }
    
}
