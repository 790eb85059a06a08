/*
 * Static helpers for stored files and their records: a recursive folder copy, duplicate-fileno
 * checks, the next free file number for a tree, checks for pending requests, and role-based
 * permission checks. The database helpers either open their own connection from LDBcon.getcon and
 * close it in finally, or delegate the query to LDBcon methods. Several of them catch errors and
 * return false or "".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using System.IO;
using System.Data.SqlClient;

/// <summary>
/// document 的摘要说明
/// </summary>
public class document
{
	public document()
	{
	}
   
    /// <summary>
    /// 将文件夹复制到指定的文件夹下,依赖文件夹名称,不能存在该名称文件夹.
    /// </summary>
    public static void CopyFolder(string strFromPath, string strToPath)
    {
        //要复制的目录不存在则返回
        if (!Directory.Exists(strFromPath))
        {
            return;
        }
        //获取目录名
        string strFolderName = strFromPath.Substring(strFromPath.LastIndexOf("\\") + 1, strFromPath.Length - strFromPath.LastIndexOf("\\") - 1);
        //不存在则创建目录
        if (!Directory.Exists(strToPath + "\\" + strFolderName))
            Directory.CreateDirectory(strToPath + "\\" + strFolderName);
        //复制文件
        string[] fileList = Directory.GetFiles(strFromPath);
        // strFolderName is the text after the last '\' in the source, so paths must use '\'
        // without a trailing one. Copying "C:\a\docs" into "D:\b" fills "D:\b\docs".
        for (int i = 0; i < fileList.Length; i++)
        {
            string fileName = fileList[i].Substring(fileList[i].LastIndexOf("\\") + 1, fileList[i].Length - fileList[i].LastIndexOf("\\") - 1);
            // The true argument overwrites files of the same name already in the target.
            File.Copy(fileList[i], strToPath + "\\" + strFolderName + "\\" + fileName, true);
        }
        //复制子文件夹
        DirectoryInfo strDirFromPath = new DirectoryInfo(strFromPath);
        DirectoryInfo[] subDirList = strDirFromPath.GetDirectories();

        for (int i = 0; i < subDirList.Length; i++)
        {
            string strSourceDir = strFromPath + "\\" + subDirList[i].ToString();
            // Each subfolder is copied into the folder just created, so the whole tree is
            // reproduced level by level.
            CopyFolder(strSourceDir, strToPath + "\\" + strFolderName);
        }
    }
    /// <summary>
    /// 检查是否已经存在相同的fileno,存在返回真,否则返回假.
    /// </summary>
    public static bool checkSameFileno(string fileno)
    {
        // The fileno goes as a parameter to the stored procedure proc_VTfileSelect_FileNo. Any
        // returned row means a duplicate.
        SqlConnection conn = LDBcon.getcon();
        SqlCommand cnn;
        SqlDataReader sdr;
        bool sbit = false;
        try
        {
            conn.Open();
            cnn = new SqlCommand("proc_VTfileSelect_FileNo", conn);
            cnn.CommandType = CommandType.StoredProcedure;
            cnn.Parameters.Add(new SqlParameter("@FileNo", fileno));
            sdr = cnn.ExecuteReader();
            if (sdr.Read())
            {
                //存在相同的文件编号
                sbit = true;
            }
            sdr.Close();
        }
        catch
        {
            // On error a message is shown and false is returned, the same as "no duplicate".
            commons.MsgBox("数据库操作错误,请检查你的网络及服务器!");
        }
        finally
        {
            conn.Close();
        }
        return sbit;
    }
    //根据treeid获取当前文件编号规则:包括fc&&fs&&fsnum.   
    public static string getFrule(int treid)
    {
        string frule = "";
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        // treid is an int, so it is concatenated without quotes.
        string Sql = "select fc,fs,intnum from vtTree where treeId=" + treid;
        try
        {
            SqlCommand cd = new SqlCommand(Sql, conn);
            SqlDataReader dd = cd.ExecuteReader();
            // Every row with a non-empty intnum overwrites frule, so with several matching rows
            // the last one read wins.
            while (dd.Read())
            {
                if (dd["intnum"].ToString().Trim() != "")
                {
                    frule = _getNextFileno(dd["fc"].ToString().Trim(), dd["intnum"].ToString().Trim());
                }
            }
            dd.Close();
        }
        catch
        { }
        finally
        {
            conn.Close();
        }
        return frule;
    }
    public static string updateFrulexs(string xsnum)
    {
        // Same padded increment: "009" gives "010" and "99" gives "100". With no catch,
        // non-numeric input throws.
        int sLen = xsnum.Trim().Length;
        int id = Convert.ToInt32(xsnum.Trim());
        id = id + 1;
        string tfileno = Convert.ToString(id);
        string sp = "";
        if (tfileno.Length < sLen)
        {
            for (int i = 0; i < sLen - tfileno.Length; i++)
            {
                sp = sp + "0";
            }
            tfileno = sp + tfileno;
        }
        return tfileno;

    }
    public static string _getNextFileno(string fc, string intnum)
    {
        //首先获取缺省的fileno
        string nextfileno = fc + intnum;
        string tmpfileno = "";
        int len = intnum.Length;
        int x;

        string Sql = "";
        bool inner = true;
        string s = "";
        try
        {
            // Unlike common._getNextIntnum, the first candidate is fc + intnum itself. fc "A-"
            // with intnum "007" tries "A-007" first.
            Sql = "select fileno from vtFile where fileno='" + common.safeSql(nextfileno) + "'";
            if (!LDBcon.checkexit(Sql))
            {
                return nextfileno;
            }

            x = Convert.ToInt32(intnum);
            // On a clash the counter rises by one each pass ("A-008", "A-009", …) until vtFile has
            // no such fileno.
            while (inner)
            {
                s = "";
                x = x + 1;
                tmpfileno = Convert.ToString(x).Trim();
                if (tmpfileno.Length < len)
                {
                    for (int i = 0; i < len - tmpfileno.Length; i++)
                    {
                        s = s + "0";
                    }
                    tmpfileno = s + tmpfileno;
                }
                nextfileno = fc + tmpfileno;
                Sql = "select fileno from vtFile where fileno='" + common.safeSql(nextfileno) + "'";
                if (!LDBcon.checkexit(Sql))
                {
                    return nextfileno;
                }
            }

        }
        catch
        { }
        // Reached only when an exception is caught, returning the last candidate built.
        return nextfileno;
    }
    //检查某文件是否在申请中.
    public static bool checkExist_inFileapp(string fileno,string app_state)
    {
        SqlConnection conn = LDBcon.getcon();
        SqlDataReader sdr;
        bool exists=false;
        // Matches only requests for this fileno and lender state whose state is the literal '待批'.
        // Errors return false.
        string sql = "select id from fileapp where fileno='" + common.safeSql(fileno) + "' and lenderstate='" + common.safeSql(app_state) + "' and state='待批'";
        try
        {
            conn.Open();
            SqlCommand cnn = new SqlCommand(sql, conn);
            sdr = cnn.ExecuteReader();
            if (sdr.Read())
            {
                exists= true;
            }
            sdr.Close();
        }
        catch
        {

        }
        finally
        {
            conn.Close();
        }
        return exists;
    }
    //检查是否在审核中.
    public static bool checkExist_inLentfile(string fileno ,string loginid)
    {
        SqlConnection conn = LDBcon.getcon();
        SqlDataReader sdr;
        bool exists= false;
        // The same check against lentfile, scoped to the requesting loginid.
        string sql = "select id from lentfile where fileno='" + common.safeSql(fileno) + "' and lenderid='"+common.safeSql(loginid)+"' and state='待批'";
        try
        {
            conn.Open();
            SqlCommand cnn = new SqlCommand(sql, conn);
            sdr = cnn.ExecuteReader();
            if (sdr.Read())
            {
                exists=true;
            }
            sdr.Close();
        }
        catch
        {
        }
        finally
        {
            conn.Close();
        }
        return exists;
    }
    /// <summary>
    /// 检查是否有相应的权力,根据roleid在对应的table中whichRight是否为一.仅仅针对vtFile,vtUser,vtRoleplant.
    /// </summary>
    public static bool checkRight(string loginid, string tbl, string whichRight)
    {
        string strSql = "select roleid from vtUser where loginid='" + common.safeSql(loginid) + "'";
        int roleid = LDBcon.comClassRetInt(strSql, "roleid");
        // roleid comes from vtUser. tbl and whichRight are inserted unescaped, so they must be a
        // real table and a real flag column. The result is true when that role's flag equals 1.
        strSql = "select " + whichRight + " from " + tbl + " where  roleid="+roleid + " and " + whichRight + "=1";
        return LDBcon.checkexit(strSql);
    }
    /// <summary>
    /// 区分工作流审批权限与修改增删权限.
    /// </summary>
    public static bool checkFileRight(string loginid, int treeid,string whichRight)
    {
        string strSql = "select roleid from vtUser where loginid='" + common.safeSql(loginid) + "'";
        int roleid = LDBcon.comClassRetInt(strSql, "roleid");
        // Like checkRight, but read from vtfile_power and limited to the given treeid, so the
        // right applies per folder tree.
        strSql = "select " + whichRight + " from vtfile_power where  roleid=" + roleid+ " and treeid=" + treeid+ " and " + whichRight + "=1";
        return LDBcon.checkexit(strSql);
    }
}
