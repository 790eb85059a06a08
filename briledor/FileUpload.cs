/*
 * Moves binary content between streams and SQL Server image columns. FileToSqlBlob and the two
 * SqlBlobToFile methods use this class's own conStr and fixed tables. FileToSqlBlob1,
 * insertFileToSqlBl and SqlBlobToLocal instead run SQL supplied by the caller over
 * LDBcon.getcon(), so LDBcon.conStr must be set before they are called. Each method opens its own
 * connection and closes it before returning normally. On their normal path, the methods that take
 * a stream close it, so a stream cannot be reused after it is passed in.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using briledor.dbClass;

public class Fileupload
{
	public Fileupload()
	{
	}
    //写原来的通用类里的东西
    public static string conStr = "Data Source=dbserver.example;Initial Catalog=vtonepdm;User ID=sa;Password=<password>";
    /// <summary>
    /// 插入或者修改电子邮件里的附件
    /// </summary>
    /// <param name="SourceFilePath">路径</param>
    /// <returns>返回附件ID</returns>
    public static string FileToSqlBlob(string SourceFilePath, System.IO.Stream fs)
    {
        string filename = " ";
        string returnid = "";
        try
        {
            filename = Path.GetFileName(SourceFilePath);
            SqlConnection conn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand("Insert into msgAttachs(attName,attachs) values( @attName,@attachs);select @@IDENTITY", conn);
            // The whole stream goes into one array sized from fs.Length and filled by a single
            // Read call, so fs must report a length.
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            //关闭文件流
            fs.Close();
            // The NChar size is the file name's length in characters; for example, "report.pdf"
            // gives a size of 10.
            SqlParameter param = new SqlParameter("@attName ", SqlDbType.NChar, filename.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filename);
            SqlParameter param2 = new SqlParameter("@attachs ", SqlDbType.Image, buffer.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, buffer);
            cmd.Parameters.Add(param);
            cmd.Parameters.Add(param2);
            conn.Open();
            // The second statement in the batch returns the new row's identity, which
            // ExecuteScalar hands back and Convert.ToString turns into text such as "42".
            returnid = Convert.ToString(cmd.ExecuteScalar());
            conn.Close();
        }
        catch { }
        // Any exception in the try is swallowed and leaves returnid empty, so callers must treat
        // an empty string as a failed insert.
        return returnid;
    }
    /// <summary>
    /// 将流中的数据插入数据库中
    /// </summary>
    /// <param name="sqlstr"></param>
    /// <param name="fs"></param>
    public static void FileToSqlBlob1(string sqlstr, Stream fs)
    {
        // Open runs outside the try, so a failure to connect propagates directly. Once the
        // connection is open, the finally closes it after success or after the rethrow.
        SqlConnection con = LDBcon.getcon();
        con.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sqlstr, con);
            byte[] buffer = CryptoHelp.getStreamBytes(fs);            
            // The caller's sqlstr must reference @fcontents for the bytes to reach the statement.
            SqlParameter param2 = new SqlParameter("@fcontents ", SqlDbType.Image, buffer.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, buffer);
            cmd.Parameters.Add(param2);
            cmd.ExecuteNonQuery();
        }
        catch
        {
            throw;
        }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// 从附件中读出数据放到文件流中
    /// </summary>
    /// <param name="attid">附件ID</param>
    /// <param name="fs">文件流</param>
    /// <returns></returns>
    public static bool SqlBlobToFile(string attid, Stream fs)
    {
        bool flag = true;
        try
        {
            int ArrayIndex = 0;
            SqlConnection conn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand("SELECT   attachs   FROM   msgAttachs   WHERE   Id=@id", conn);
            cmd.Parameters.AddWithValue("@id", attid);
            conn.Open();
            SqlDataReader dr = cmd.ExecuteReader();
            dr.Read();
            // Calling GetBytes with a null buffer returns the field's total length, which sizes
            // the array, and the second call copies the bytes. If the id matches no row, GetBytes
            // throws and the method returns false.
            byte[] rgb = new byte[dr.GetBytes(ArrayIndex, 0, null, 0, Int32.MaxValue)];
            dr.GetBytes(ArrayIndex, 0, rgb, 0, rgb.Length);
            dr.Close();
            conn.Close();
            // The bytes are written only after the reader and connection are closed, and then fs
            // is closed.
            fs.Write(rgb, 0, rgb.Length);
            fs.Close();
        }
        catch
        {
            flag = false;
        }
        return flag;
    }
    /// <summary>
    /// 取出数据
    /// </summary>
    /// <param name="id">数据ID</param>
    /// <param name="fs">得到数据写入的文件流</param>
    /// <returns></returns>
    public static bool SqlBlobToFile1(string id, Stream fs)
    {
        // Follows the same flow as SqlBlobToFile but reads vtFile.fcontents, and returns false on
        // any exception, including an id with no row.
        bool flag = true;
        try
        {
            int ArrayIndex = 0;
            SqlConnection conn = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand("SELECT   fcontents   FROM   vtFile   WHERE   id=@id", conn);
            cmd.Parameters.AddWithValue("@id", id);
            conn.Open();
            SqlDataReader dr = cmd.ExecuteReader();
            dr.Read();
            byte[] rgb = new byte[dr.GetBytes(ArrayIndex, 0, null, 0, Int32.MaxValue)];
            dr.GetBytes(ArrayIndex, 0, rgb, 0, rgb.Length);
            dr.Close();
            conn.Close();
            fs.Write(rgb, 0, rgb.Length);
            fs.Close();
        }
        catch
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// 插入文件到数据流
    /// </summary>
    /// <param name="sqlstr"></param>
    /// <param name="fs"></param>
    public static void insertFileToSqlBl(string sqlstr,string column,Stream fs)
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = new SqlCommand(sqlstr, con);
        byte[] buffer = new byte[fs.Length];
        fs.Read(buffer, 0, buffer.Length);
        //关闭文件流
        fs.Close();
        // column is the parameter name and must match the placeholder in sqlstr, for example
        // "@fcontents". There is no try here, so exceptions go straight to the caller.
        SqlParameter param2 = new SqlParameter(column, SqlDbType.Image);
        param2.Value = buffer;
        cmd.Parameters.Add(param2);
        con.Open();
        cmd.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// 从数据库本地
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="localPath"></param>
    /// <returns></returns>
    public static bool SqlBlobToLocal(string sql, string localPath)
    {
        bool flag = true;
        // The file is created or truncated before the query runs, so a failed query leaves an
        // empty or partial file at localPath and returns false.
        FileStream fs = File.Create(localPath);
        try
        {
            int ArrayIndex = 0;
            SqlConnection conn = LDBcon.getcon();
            SqlCommand cmd = new SqlCommand(sql, conn);
            conn.Open();
            SqlDataReader dr = cmd.ExecuteReader();
            // Only the first column of the first row is read, so sql must select the blob as its
            // first column.
            dr.Read();
            byte[] rgb = new byte[dr.GetBytes(ArrayIndex, 0, null, 0, Int32.MaxValue)];
            dr.GetBytes(ArrayIndex, 0, rgb, 0, rgb.Length);
            dr.Close();
            conn.Close();
            fs.Write(rgb, 0, rgb.Length);
            fs.Close();
        }
        catch
        {
            flag = false;
        }
        finally
        {
            // Closes the file on the failure path too; the success path already closed it inside
            // the try.
            fs.Close();
        }
        return flag;
    }
}
