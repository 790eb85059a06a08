/*
 * Decides on first load whether the user may print and save the opened file, storing "1" or "0" in
 * misPrint and misSave for the page markup, then decrypts the fpath query value into URL. The
 * "from" parameter picks the rule: tree-node rights via document.checkFileRight, per-record flags
 * in the table named by map, or the shared flag. getBom builds the structure-switch link, and
 * toSqlNumber normalises each numeric id before it is put into SQL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SW.VersionControl;
public partial class notOpen_openByCtrl : System.Web.UI.Page
{
    /// <summary>
    /// Decrypted file address, set only inside the !IsPostBack block, so it stays empty on
    /// postbacks.
    /// </summary>
    protected string URL = "";
    /// <summary>
    /// "1" allows saving and "0" denies it; a branch that grants nothing leaves this default in
    /// place.
    /// </summary>
    protected string misSave = "0";
    protected string misPrint = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            #region 显示文件 startin

            if (Session["loginID"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                commons.closeWindow();
            }
            else
            {
                string userid;
                userid = "";
                userid = Session["loginid"].ToString();
                string f = Request.QueryString["from"].Trim();
                string ID = Request.QueryString["id"].Trim();
                if (f.ToLower() == "vtfile")
                {
                    //判断有没有map的参数,有,则是权限=项目就有权限, 没有,则判断相关的权限
                    if (Request["map"] == null)
                    {
                        int treeid;
                        // Without a map parameter, rights come from the file's tree node, and
                        // "prints" and "download" are checked separately for printing and saving.
                        treeid = Convert.ToInt32(LDBcon.comClassRetStr("select treeid from vtFile where id=" + toSqlNumber(ID), "treeid"));
                        if (document.checkFileRight(userid, treeid, "prints"))
                        {
                            misPrint = "1";
                        }
                        if (document.checkFileRight(userid, treeid, "download"))
                        {
                            misSave = "1";
                        }
                    }
                    else if (Request["map"] != null)
                    {
                        string map;
                        bool exist;
                        map = Request["map"].ToString().Trim().ToLower();
                        //如果是sentfile 或是 lentfile
                        if (map == "sentfile" || map == "lentfile")
                        {
                            // Only sentfile and lentfile are queried, with map used as the table
                            // name; the mapid record needs downloads=1 or prints=1 for each flag,
                            // and any other map value keeps both at "0".
                            exist = LDBcon.checkexit("select downloads from " + map + " where id=" + toSqlNumber(Request["mapid"].ToString()) + "  and downloads=1");
                            if (exist)
                            {
                                misSave = "1";
                            }
                            exist = LDBcon.checkexit("select prints from " + map + " where id=" + toSqlNumber(Request["mapid"].ToString()) + " and prints=1");
                            if (exist)
                            {
                                misPrint = "1";
                            }
                        }
                    }
                }
                else if (f.ToLower() == "attfile")
                {
                    string fileno;
                    int treeid;
                    // Attachments take the rights of the vtFile with the same fileno, and one
                    // "attPrints" right grants or denies both flags together.
                    fileno = LDBcon.comClassRetStr("select fileno from attfile where id=" + toSqlNumber(ID), "fileno");
                    // Quotes are doubled so fileno stays a single SQL string literal, e.g. ab'c
                    // becomes ab''c.
                    treeid = LDBcon.comClassRetInt("select treeid from vtFile where fileno='" + fileno.Trim().Replace("'", "''") + "'", "treeid");
                    if (document.checkFileRight(userid, treeid, "attPrints"))
                    {
                        misPrint = "1";
                        misSave = "1";
                    }
                    else
                    {
                        misPrint = "0";
                        misSave = "0";
                    }
                }
                else if (f.ToLower() == "oldversion")
                {
                    string fileno;
                    int treeid;
                    fileno = LDBcon.comClassRetStr("select fileno from oldversion where id=" + toSqlNumber(ID), "fileno");
                    treeid = LDBcon.comClassRetInt("select treeid from vtFile where fileno='" + fileno.Trim().Replace("'", "''") + "'", "treeid");
                    // Unlike attachments there is no else here, so a failed "verPrints" check
                    // keeps the "0" defaults.
                    if (document.checkFileRight(userid, treeid, "verPrints"))
                    {
                        misPrint = "1";
                        misSave = "1";
                    }
                }
                else if (f.ToLower() == "pfile")
                {
                    //如果不是共享文档, 就具有打印和下载的权限
                    if (Request["shared"].ToString().ToLower() == "no")
                    {
                        // Grants both only when shared is "no"; any other value keeps "0".
                        misPrint = "1";
                        misSave = "1";
                    }
                }
            }

            //找出要显示的url 为网址形式,是把文件URL加密过的字符串
            string dpath;
            dpath = Request.QueryString["fpath"].Trim();
            // fpath holds the file address DES-encrypted with the key LDBcon.crppwd.
            URL = DESHelper.DecryptDES(dpath, LDBcon.crppwd);

            #endregion
        }
    }

    protected string getBom()
    {
        //找出文件的bom,这里不用判断其有没有bom,因为如果没有的话,前台就会隐藏掉该架构切换按钮
        string f = Request.QueryString["from"].Trim().ToLower();
        string ID = Request.QueryString["id"].Trim();
        string id = "";
        if (f == "vtfile")
        {
            // A BOM row matches on the vtfile's fileno; id 5 yields
            // ../Document/openDoc.aspx?from=Bom&id=5, while an empty result or any other source
            // gives noBom.aspx.
            id = LDBcon.comClassRetStr("select bom.id as id from bom, vtfile where vtfile.id=" + toSqlNumber(ID) + " and vtfile.fileno=bom.fileno", "id");
            if (id != "")
            {
                return  "../Document/openDoc.aspx?from=Bom&id=" + id;
            }
            else
            {
                return "noBom.aspx";
            }
        }
        else
        {
            return "noBom.aspx";
        }
    }

    /// <summary>
    /// Returns the trimmed value as a long, or "0" for null, non-numeric or out-of-range input,
    /// e.g. " 042" gives "42" and "12a" gives "0".
    /// </summary>
    private static string toSqlNumber(string value)
    {
        long number;
        if (value != null && long.TryParse(value.Trim(), out number))
        {
            return number.ToString();
        }
        return "0";
    }
}
