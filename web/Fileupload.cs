/*
 * Moves file contents between streams or byte arrays and Image columns in SQL Server through
 * ADO.NET, with every member static. The writers put the whole byte array into one SqlCommand as
 * an Image parameter. The readers run a query and take column 0 of the first row with
 * SqlDataReader.GetBytes in two passes: one for the length, one for the copy. Methods that take no
 * connection get one from LDBcon.getcon, open it and close it in finally. The overloads that take
 * cn and trans leave opening, committing and closing to the caller.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;

public class Fileupload
{
    public Fileupload()
    {
    }

    /// <summary>
    /// 把文件转换成二进制,并且存储到数据库中
    /// </summary>
    public static string FileToSqlBlob(string SourceFilePath, System.IO.Stream fs)
    {
        string filename = " ";
        string id = "";
        SqlConnection cn = LDBcon.getcon();
        cn.Open();
        try
        {
            filename = System.IO.Path.GetFileName(SourceFilePath);
            // The batch inserts the row and then selects @@IDENTITY, so ExecuteScalar returns the
            // new row's identity, which is turned into a string.
            SqlCommand cmd = new SqlCommand("Insert into msgAttachs(attName,fcontents) values( @attName,@fcontents);select @@IDENTITY", cn);
            byte[] filebyte = new byte[fs.Length];
            filebyte = CryptoHelp.getStreamBytes(fs);
            // The size is the file name's length in characters, which matches the NChar type.
            SqlParameter paraname = new SqlParameter("@attName ", SqlDbType.NChar, filename.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filename);
            SqlParameter parafile = new SqlParameter("@fcontents ", SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
            cmd.Parameters.Add(paraname);
            cmd.Parameters.Add(parafile);
            // If any step throws, the empty catch leaves id as "", so callers get an empty string
            // instead of an exception.
            id = Convert.ToString(cmd.ExecuteScalar());
        }
        catch { }
        finally
        {
            cn.Close();
            // The caller's stream is closed here whether or not the insert worked, so it can't be
            // used afterwards.
            fs.Close();
        }
        return id;
    }


    public static byte[] SqlBlobToFileByte(string fileno)
    {
        SqlConnection con = null;
        SqlCommand sqmFileRead = null;
        try
        {
            con = LDBcon.getcon();
            sqmFileRead = new SqlCommand("SELECT   fcontents   FROM   vtFile   WHERE   fileno=@fileno", con);
            sqmFileRead.Parameters.AddWithValue("@fileno", fileno);
            int r = 0;
            con.Open();
            SqlDataReader reader = sqmFileRead.ExecuteReader();
            reader.Read();
            // With a null buffer, GetBytes returns the field's total length. For a 1024-byte blob
            // this allocates 1024 bytes, and the next call copies them in. If no row matches, Read
            // returns false and GetBytes throws, so the method ends with null.
            byte[] filebyte = new byte[reader.GetBytes(r, 0, null, 0, int.MaxValue)];
            reader.GetBytes(r, 0, filebyte, 0, filebyte.Length);
            reader.Close();
            return filebyte;
        }
        catch { }
        finally { con.Close(); }
        return null;

    }

    /// <summary>
    /// 指定表列转存二进制
    /// </summary>
    public static void FileToSqlBlob1(System.IO.Stream fs, string tbl, int tid, string tname)
    {
        SqlConnection cn = LDBcon.getcon();
        cn.Open();
        try
        {
            // The table, column and id go into the SQL text itself; only the file bytes are sent
            // as a parameter.
            SqlCommand cmd = new SqlCommand("update " + tbl + " set " + tname + "=@fcontents where id=" + tid + "", cn);
            byte[] filebyte = new byte[fs.Length];
            // A single Read call fills a buffer of fs.Length bytes, so the stream must support
            // Length.
            fs.Read(filebyte, 0, filebyte.Length);
            fs.Close();
            SqlParameter parafile = new SqlParameter("@fcontents ", SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
            cmd.Parameters.Add(parafile);
            cmd.ExecuteNonQuery();
        }
        catch (SqlException exp)
        {
            // Only a SqlException is caught and shown through commons.MsgBox; any other exception
            // reaches the caller.
            commons.MsgBox(exp.Message);
        }
        finally
        {
            cn.Close();
        }
    }



    /// <summary>
    /// 把文件存到数据库里
    /// </summary>
    /// <param name="cn">数据库连接</param>
    /// <param name="trans">数据访问事物</param>
    /// <param name="sqlstr">sql语句</param>
    /// <param name="column">文件列名</param>
    /// <param name="filebyte">文件对象</param>
    public static void insertFileToSqlBl(SqlConnection cn, SqlTransaction trans, String sqlstr, string column, byte[] filebyte)
    {
        // cn must already be open and trans must belong to it. column is the parameter name, such
        // as "@fcontents", and it must appear in sqlstr.
        SqlCommand cmd = new SqlCommand(sqlstr, cn, trans);
        SqlParameter parafile = new SqlParameter(column, SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
        cmd.Parameters.Add(parafile);
        cmd.ExecuteNonQuery();
    }

    public static void insertFileToSqlBl(String sqlstr, string column, byte[] filebyte)
    {
        SqlConnection cn = LDBcon.getcon();
        cn.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, cn);
            SqlParameter parafile = new SqlParameter(column, SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
            cmd.Parameters.Add(parafile);
            cmd.ExecuteNonQuery();
        }
        catch { throw; }
        finally
        {
            cn.Close();
        }
    }

    /// <summary>
    /// Same steps as the overload that takes cn first, with the connection and transaction moved to
    /// the end of the argument list.
    /// </summary>
    public static void insertFileToSqlBl(String sqlstr, string column, byte[] filebyte, SqlConnection cn, SqlTransaction trans)
    {
        SqlCommand cmd = new SqlCommand(sqlstr, cn, trans);
        SqlParameter parafile = new SqlParameter(column, SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
        cmd.Parameters.Add(parafile);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// 从数据库读取文件
    /// </summary>
    public static bool SqlBlobToFile1(string id, System.IO.Stream fs)
    {
        bool returnResult = true;
        int r = 0;
        SqlConnection cn = LDBcon.getcon();
        SqlCommand cmd = new SqlCommand("SELECT   fcontents   FROM   vtFile   WHERE   id=@id", cn);
        cmd.Parameters.AddWithValue("@id", id);
        cn.Open();
        try
        {
            SqlDataReader reader = cmd.ExecuteReader();
            reader.Read();
            // This uses the same two-pass GetBytes read as SqlBlobToFileByte, but here the row is
            // found by id.
            byte[] filebyte = new byte[reader.GetBytes(r, 0, null, 0, int.MaxValue)];
            reader.GetBytes(r, 0, filebyte, 0, filebyte.Length);
            reader.Close();
            fs.Write(filebyte, 0, filebyte.Length);
            // fs is closed only on success; after a failure the caller's stream is left open.
            fs.Close();
        }
        catch
        {
            // Any failure, including no matching row, gives false.
            returnResult = false;
        }
        finally
        {
            cn.Close();
        }

        return returnResult;
    }

    public static bool SqlBlobToLocal(string sql, string localPath)
    {
        bool returnResult = true;
        // The file is created before the query runs, so a failed read still leaves a file at
        // localPath.
        System.IO.FileStream fs = System.IO.File.Create(localPath);
        SqlConnection cn = LDBcon.getcon();
        SqlCommand cmd = new SqlCommand(sql, cn);
        cn.Open();
        try
        {
            int r = 0;
            SqlDataReader reader = cmd.ExecuteReader();
            reader.Read();
            // Only column 0 of the first row returned by sql is written, so the query should
            // select the blob column first.
            byte[] filebyte = new byte[reader.GetBytes(r, 0, null, 0, int.MaxValue)];
            reader.GetBytes(r, 0, filebyte, 0, filebyte.Length);
            reader.Close();
            fs.Write(filebyte, 0, filebyte.Length);
            fs.Close();
        }
        catch
        {
            returnResult = false;
        }
        finally
        {
            cn.Close();
            // Closing fs again after a successful run does no harm, and it makes sure the file is
            // released on failure too.
            fs.Close();
        }
        return returnResult;
    }


    /// <summary>
    /// Does the same work as the overload with the matching parameters: it runs sqlstr with the
    /// bytes in the caller's transaction.
    /// </summary>
    public static void insertFileToSqlBl2(String sqlstr, string column, byte[] filebyte, SqlConnection cn, SqlTransaction trans)
    {
        SqlCommand cmd = new SqlCommand(sqlstr, cn, trans);
        SqlParameter parafile = new SqlParameter(column, SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
        cmd.Parameters.Add(parafile);
        cmd.ExecuteNonQuery();
    }


    
}
