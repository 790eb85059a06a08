/*
 * Shows the files in one personal folder, chosen by the "id" query value. On the first load the
 * page requires a session login, checks that this login owns the folder, shows the folder name and
 * binds the grid. Later postbacks select rows, bulk-delete them, change page, refresh or export to
 * Excel. Every rebinding goes through GridView1_databinding, which reads the folder id from the
 * query string again, so each handler needs "id" to stay in the URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public class pfile_pfiles : System.Web.UI.Page
{
    protected Label Label2;
    protected ImageButton img_addPfile;
    protected ImageButton img_reflesh;
    protected ImageButton ImageButton2;
    protected ImageButton toexcel;
    protected Panel Panel1;
    protected Label Label1;
    protected Label Label3;
    protected GridView GridView1;
    protected Label Label4;
    protected SqlDataSource SqlDataSource1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login the redirect ends the response, so nothing below runs for a request with
        // no session.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");

        }
        if (!IsPostBack)
        {
            // On a first load with no id, or an id that does not parse as a long (such as "12a"),
            // the method returns and the grid and labels stay empty.
            if (Request["id"] == null)
            {

                return;
            }
            string treeid = Request.QueryString["id"].Trim();
            long folderNumber;
            if (!long.TryParse(treeid, out folderNumber))
            {
                return;
            }
            // The count is zero both when the folder does not exist and when another login owns
            // it, and both cases go to the no-authority page.
            if (Convert.ToInt32(DBHelper.GetScalar("select count(*) from pFolder where folderid=@folderid and ownerloginid=@loginid",
                new SqlParameter("@folderid", folderNumber), new SqlParameter("@loginid", Session["loginID"].ToString()))) == 0)
            {
                Response.Redirect("../NoAuthority.aspx");
            }

            //显示指定文件夹的文件,记住这个树在什么文件夹展开的
            this.Label1.Text = Request.QueryString["id"];

            //保存父目录
            Label3.Text = Request.QueryString["id"];

            //加载面包屑
            try
            {
                // The breadcrumb shows the folder name. The id here has already parsed as a long
                // above.
                Label2.Text = LDBcon.comClassRetStr("select folderName from pFolder where folderid=" + Label1.Text.Trim(), "folderName");

                GridView1_databinding();

            }
            catch
            {
                throw;
            }

            //新增文件
            this.img_addPfile.OnClientClick = "pfile('../Document/lotAdd.aspx?pfile_treeid=" + treeid + "')";

        }
    }
    /// <summary>
    /// Copies the header checkbox's state to the CheckBox2 of every row, but only for rows on the
    /// current grid page.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {

        //相互选择
        CheckBox cb = sender as CheckBox;
        if (cb.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                //选择所有CheckBox
                CheckBox chkRow = (GridView1.Rows[i].FindControl("CheckBox2")) as CheckBox;

                chkRow.Checked = true;
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox chkRow = (GridView1.Rows[i].FindControl("CheckBox2")) as CheckBox;

                chkRow.Checked = false;
            }

        }
    }
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {

        Label4.Text = "";
        string srcPath = "", pFilefileno = "";
        // The physical root of this folder, used below to build the full path of each stored file.
        string phyroot = commons.getTotalPath_pfile(Request["id"].ToString(), "fpath");

        //批量删除
        if (this.GridView1.Rows.Count != 0)
        {
            try
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {

                    CheckBox chk = (CheckBox)GridView1.Rows[i].FindControl("CheckBox2");

                    // Each row's checkbox holds the pfile record id in ValidationGroup. The path
                    // and fileno are read before the deletes because both lookups need the Pfile
                    // row that is removed below.
                    if (chk.Checked)
                    {
                        srcPath = LDBcon.comClassRetStr("select fPath from Pfile where id=" + (chk.ValidationGroup.Trim()), "fPath");

                        //删除物理文件
                        pFilefileno = LDBcon.comClassRetStr("select fileno from pfile where id=" + chk.ValidationGroup.Trim(), "fileno").Trim();

                        //获得file 路径
                        //删除前台服务器存放的副本，存放的方式根据有无楼不同而不同
                        if (File.Exists(Server.MapPath(sysftp.cutftpTail(phyroot) + srcPath)))
                        {
                            File.Delete(Server.MapPath(sysftp.cutftpTail(phyroot) + srcPath));
                        }


                        //删除记录
                        LDBcon.executeQry("delete from Pfile where id=" + chk.ValidationGroup.Trim());
                        // Removes the related pl_pfile rows that match by fileno, with single
                        // quotes doubled inside the literal.
                        LDBcon.executeQry("delete from pl_pfile where fileno='" + pFilefileno.Replace("'", "''") + "'");

                    }
                }

            }
            catch
            {
                // Any exception stops the loop. Rows deleted before it stay deleted, and the grid
                // is not rebound.
                return;
            }

            //databind
            this.GridView1_databinding();
        }

    }
    protected void GridView1_DataBound(object sender, EventArgs e)
    {


    }
    public string Getid()
    {
        return Request.QueryString["id"].Trim();
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The page index must be set before rebinding, because the data source is rebuilt on every
        // bind.
        GridView1.PageIndex = e.NewPageIndex;
        GridView1_databinding();
    }

    protected void GridView1_databinding()
    {
        string folderid = Request.QueryString["id"].Trim();

        SqlDataSource1.SelectCommand = "select * from pfile where folderno=@folderno order by id desc";
        // Clearing the parameters first keeps repeated binds from adding a second "folderno"
        // parameter. Rows are listed newest id first.
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add("folderno", folderid);

        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();

        GridView1.DataBind();
    }

    protected void img_reflesh_Click(object sender, ImageClickEventArgs e)
    {
        if (Request["id"] != null)
        {
            GridView1_databinding();

            //返回到绑定treeview
            Response.Write("<script>window.parent['homeLeft'].location='myfileLeft.aspx?pg=0'</script>");

        }
    }
    protected void toexcel_Click(object sender, ImageClickEventArgs e)
    {
        string selSql = "";

        string folderid = Request.QueryString["id"].Trim();
        long folderNumber;
        // A non-numeric id ends the export before any query is built.
        if (!long.TryParse(folderid, out folderNumber))
        {
            return;
        }

        string foldername = LDBcon.comClassRetStr("select folderName from pFolder where folderid=" + folderid, "folderName");

        selSql = "select id as 记录编号, fileno as 文件编号,fname as 文件名称, version as 版本号, ftype as 文件类型, cdate as 创建日期, bytes as 文件大小 from pfile where folderno=" + folderid + " order by id desc";

        //判断有无资料，如果有则输出
        if (LDBcon.checkexit(selSql))
        {
            common.toExcel(selSql, "个人文件夹-" + foldername + "-记录表");
        }
    }
}
