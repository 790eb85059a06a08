/*
 * Code-behind for a page that rolls a document back to an archived version by swapping two rows.
 * The version id comes from the "vid" request value, and is parsed as a whole number before it is
 * used in any query. On first load, one grid shows that oldversion row and the other shows the
 * current vtfile row with the same fileno. The save handler works in one serializable transaction.
 * It copies the oldversion row into vtfile, then writes the former vtfile values back into that
 * same oldversion row, along with the note text. Either both updates commit or both roll back.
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


public partial class Document_verback : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] != null)
        {
            string loguser = Session["loginid"].ToString();
        }
        // Grids are bound only on the first request; postbacks from the save button leave them as
        // they were last bound.
        if (!IsPostBack)
        {
            // A missing or non-numeric vid stops the page before any query runs, so the grids stay
            // unbound.
            if(Request["vid"] == null)
            {
                return;
            }
            string vid = Request["vid"].ToString().Trim();
            long vidnum;
            if (!long.TryParse(vid, out vidnum))
            {
                return;
            }
            // The fileno links the historical row to its current vtfile row; it is looked up here
            // so gridbind2 can show the live record beside the chosen version.
            string fileno = LDBcon.comClassRetStr("select fileno from oldversion where id =" + vid, "fileno");
            gridbind1(vid);
            gridbind2(fileno);
        }
    }

    /// <summary>
    /// Points SqlDataSource1 at the single oldversion row with this id and binds GridView1 to it.
    /// The caller must pass an already validated numeric id, because the value is placed straight
    /// into the query text.
    /// </summary>
    protected void gridbind1(string vid)
    {
        string comstr = " SELECT id, fileno, fname, version, ftype,cdate from oldversion where id=" + vid;
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = comstr;
        GridView1.DataBind();
    }

    /// <summary>
    /// Shows the current vtfile row(s) for a fileno. A null fno becomes an empty string, and single
    /// quotes are doubled, so a name like O'Neil stays inside the SQL literal.
    /// </summary>
    protected void gridbind2(string fno)
    {
        string comstr = " SELECT id,fileno,fname,version, ftype,cdate from vtfile where fileno='" + (fno ?? "").Replace("'", "''") + "'";
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = comstr;
        GridView2.DataBind();
    }

    protected void btn_save_Click(object sender, EventArgs e)
    {
        // On postback the vid is read again from the request and checked the same way, because
        // nothing from Page_Load is kept between requests.
        string vid = Request["vid"].ToString().Trim();
        long vidnum;
        if (!long.TryParse(vid, out vidnum))
        {
            lbl_state.Text = "操作状态：版本回退操作失败！";
            return;
        }
        string fileno = LDBcon.comClassRetStr("select fileno from oldversion where id =" + vid, "fileno");
        string  filestate = LDBcon.comClassRetStr("select filestate from vtfile where fileno='" + (fileno ?? "").Replace("'", "''") + "'", "filestate");

        // Rollback is allowed only when the live file's filestate equals the archived-file status
        // text. Any other state, including a missing row (which gives a null or empty result),
        // ends here.
        if (filestate != "已归档文件")
        {
            lbl_state.Text = "提示：当前文件不是正式文件，不能进行文件回退！";
            return;
        }

        // These variables hold the chosen historical version, which will be written into vtfile.
        string fname = "";
        string people = "";
        string fversion = "";
        string cdate = "";
        string saveway = "";
        string ftype = "";
        string fbytes = "";
        string ftppath = "";
        string fpath = "";
        byte[] fcontents = null;

        // These o-prefixed variables hold the current vtfile values, which will be moved into the
        // oldversion row; omemo is never read.
        string ofname = "";
        string ofpeople = "";
        string ofversion = "";
        string ocdate = "";
        string osaveway = "";
        string oftype = "";
        string ofbytes = "";
        string oftppath = "";
        string ofpath = "";
        string commstr = "";
        byte[] ofcontents = null;
        string omemo = "";

        using (SqlConnection con = LDBcon.getcon())
        {
            SqlCommand mycmd = null;
            SqlDataReader myrd = null;
            SqlTransaction tran = null;


            try
            {
                con.Open();
                // Serializable isolation keeps both rows stable between the reads and the two
                // updates, so the swap uses the values that were actually read.
                tran = con.BeginTransaction(IsolationLevel.Serializable);

                commstr = "select * from oldversion where id =" + vid;
                mycmd = new SqlCommand(commstr, con, tran);
                myrd = mycmd.ExecuteReader();
                // If several rows match, the last one read wins. If none match, every field stays
                // an empty string and the update below writes those empties.
                while (myrd.Read())
                {
                    //----------记录版本文件内容
                    fname = myrd["fname"].ToString().Trim();
                    people = myrd["people"].ToString().Trim();
                    fversion = myrd["version"].ToString().Trim();
                    cdate = myrd["cdate"].ToString().Trim();
                    saveway = myrd["saveway"].ToString().Trim();
                    ftype = myrd["ftype"].ToString().Trim();
                    fbytes = myrd["bytes"].ToString().Trim();
                    ftppath = myrd["ftppath"].ToString().Trim();
                    fpath = myrd["fpath"].ToString().Trim();
                    if (saveway.ToLower() == "database")
                    {
                        // Contents are read only when saveway is "database" (any letter case). A
                        // DBNull column makes this cast throw, which lands in the catch and rolls
                        // back.
                        fcontents = (byte[])myrd["fcontents"];
                    }
                }
                // The reader must be closed before the next command runs on the same connection.
                myrd.Close();

                commstr = "select fname,people,version,cdate,saveway,ftppath,fpath,ftype,bytes,fcontents from vtfile where fileno =@fileno";
                mycmd = new SqlCommand(commstr, con, tran);
                mycmd.Parameters.AddWithValue("@fileno", fileno ?? "");
                myrd = mycmd.ExecuteReader();
                while (myrd.Read())
                {
                    ofname = myrd["fname"].ToString().Trim();
                    ofpeople = myrd["people"].ToString().Trim();
                    ofversion = myrd["version"].ToString().Trim();
                    ocdate = myrd["cdate"].ToString().Trim();
                    osaveway = myrd["saveway"].ToString().Trim();
                    oftype = myrd["ftype"].ToString().Trim();
                    ofbytes = myrd["bytes"].ToString().Trim();
                    oftppath = myrd["ftppath"].ToString().Trim();
                    ofpath = myrd["fpath"].ToString().Trim();
                    if (osaveway.ToLower() == "database")
                    {
                        ofcontents = (byte[])myrd["fcontents"];
                    }
                }
                myrd.Close();
                myrd = null;


                //-------------并且把编辑的版本文件数据回写VtFile表
                if (saveway.ToLower() == "database")
                {
                    commstr = "update vtfile set fname=@fname, people=@people, version=@version, cdate=@cdate,saveway=@saveway,ftppath=@ftppath,fpath=@fpath,ftype=@ftype,bytes=@bytes,fcontents=@fcontents where fileno=@fileno";
                }
                else
                {
                    commstr = "update vtfile set fname=@fname, people=@people, version=@version, cdate=@cdate,saveway=@saveway,ftppath=@ftppath,fpath=@fpath,ftype=@ftype,bytes=@bytes where fileno=@fileno";
                }
                mycmd = new SqlCommand(commstr, con, tran);
                // Values are assigned by index, so the Add order fixes the positions: the eight
                // fields take 0–7 and @fcontents, when present, takes 8. @fileno and @saveway are
                // added afterwards so they don't shift those indexes.
                mycmd.Parameters.Add("@fname", SqlDbType.NVarChar);
                mycmd.Parameters[0].Value = fname;
                mycmd.Parameters.Add("@people", SqlDbType.NVarChar);
                mycmd.Parameters[1].Value = people;
                mycmd.Parameters.Add("@version", SqlDbType.NVarChar);
                mycmd.Parameters[2].Value = fversion;
                mycmd.Parameters.Add("@cdate", SqlDbType.DateTime);
                // An empty cdate falls back to the current time, so the DateTime parameter is
                // never given an empty string. A non-empty value that Convert.ToDateTime can't
                // parse throws and rolls back.
                if (cdate == "")
                {
                    mycmd.Parameters[3].Value = DateTime.Now;
                }
                else
                {
                    mycmd.Parameters[3].Value = Convert.ToDateTime(cdate);
                }
                mycmd.Parameters.Add("@ftppath", SqlDbType.NVarChar);
                mycmd.Parameters[4].Value = ftppath;
                mycmd.Parameters.Add("@fpath", SqlDbType.NVarChar);
                mycmd.Parameters[5].Value = fpath;
                mycmd.Parameters.Add("@ftype", SqlDbType.NVarChar);
                mycmd.Parameters[6].Value = ftype;
                mycmd.Parameters.Add("@bytes", SqlDbType.NVarChar);
                mycmd.Parameters[7].Value = fbytes;
                
                if (saveway.ToLower() == "database")
                {
                    mycmd.Parameters.Add("@fcontents", SqlDbType.Image);
                    mycmd.Parameters[8].Value = fcontents;
                }
                mycmd.Parameters.AddWithValue("@fileno", fileno ?? "");
                mycmd.Parameters.AddWithValue("@saveway", saveway);
                mycmd.ExecuteNonQuery();


                //-----------------把原文件的数据保存到历史记录表中
                if (osaveway.ToLower() == "database")
                {
                    // This reuses the same oldversion id, so the displaced current version takes
                    // the place of the version just restored. Running the rollback twice swaps the
                    // two back.
                    commstr = "update oldversion set fname=@fname, people=@people, version=@version, cdate=@cdate,saveway=@saveway,ftppath=@ftppath,fpath=@fpath,ftype=@ftype,bytes=@bytes,memo=@memo,fcontents=@fcontents where id=" + vid;
                }
                else
                {
                    commstr = "update oldversion set fname=@fname, people=@people, version=@version, cdate=@cdate,saveway=@saveway,ftppath=@ftppath,fpath=@fpath,ftype=@ftype,bytes=@bytes,memo=@memo where id=" + vid;
                }

                mycmd = new SqlCommand(commstr, con, tran);
                mycmd.Parameters.Add("@fname", SqlDbType.NVarChar);
                mycmd.Parameters[0].Value = ofname;
                mycmd.Parameters.Add("@people", SqlDbType.NVarChar);
                mycmd.Parameters[1].Value = ofpeople;
                mycmd.Parameters.Add("@version", SqlDbType.NVarChar);
                mycmd.Parameters[2].Value = ofversion;
                mycmd.Parameters.Add("@cdate", SqlDbType.DateTime);
                if (ocdate == "")
                {
                    mycmd.Parameters[3].Value = DateTime.Now;
                }
                else
                {
                    mycmd.Parameters[3].Value = Convert.ToDateTime(ocdate);
                }
                mycmd.Parameters.Add("@ftppath", SqlDbType.NVarChar);
                mycmd.Parameters[4].Value = oftppath;
                mycmd.Parameters.Add("@fpath", SqlDbType.NVarChar);
                mycmd.Parameters[5].Value = ofpath;
                mycmd.Parameters.Add("@ftype", SqlDbType.NVarChar);
                mycmd.Parameters[6].Value = oftype;
                mycmd.Parameters.Add("@bytes", SqlDbType.NVarChar);
                mycmd.Parameters[7].Value = ofbytes;

                // The user's note is stored as memo on the row that now holds the displaced
                // version; index 8 is taken here, so @fcontents moves to 9.
                mycmd.Parameters.Add("@memo", SqlDbType.NVarChar);
                mycmd.Parameters[8].Value = txt_note.Text.Trim();

                if (osaveway.ToLower() == "database")
                {
                    mycmd.Parameters.Add("@fcontents", SqlDbType.Image);
                    mycmd.Parameters[9].Value = ofcontents;
                }
                mycmd.Parameters.AddWithValue("@saveway", osaveway);
                mycmd.ExecuteNonQuery();


                // The success text is set before Commit; if Commit throws, the catch replaces it
                // with the failure text.
                lbl_state.Text = "操作状态：版本回退操作成功！";

                tran.Commit();

            }

            catch (Exception ex)
            {
                if (tran != null)
                {
                    // Rollback undoes whichever of the two updates already ran, so vtfile and
                    // oldversion are never left half-swapped. An exception from Open, before the
                    // transaction exists, skips this.
                    tran.Rollback();
                }
                lbl_state.Text = "操作状态：版本回退操作失败！";
            }
            finally
            {
                if (myrd != null) { myrd = null; }
                // The using block would also dispose the connection; the explicit Close just ends
                // it at this point.
                con.Close();
            }
        }

    }
}
