/*
 * Moves binary content between streams or local files and image/blob columns of SQL Server tables.
 * Reads run a query and take column 0 of the first row with SqlDataReader.GetBytes. The first call
 * uses a null buffer to learn the length, and a second call fills an array of that size. Writes
 * read a whole stream into memory and bind it as an Image parameter. Some methods connect with
 * this class's own conStr and others through LDBcon.getcon, so each string must be set before the
 * matching methods run.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using eltenor;
public class Fileupload
{
   public Fileupload()
	{
		
	}
  /// <summary>
  /// Read by FileToSqlBlob, SqlBlobToFileByte, SqlBlobToFile and SqlBlobToFile1. While it is empty,
  /// Open fails, and those methods catch the failure.
  /// </summary>
  public static string conStr="";//数据库连接字符串
    /*
     功能：将数据库中的blob字段的值写到本地磁盘上，
     参数：
         sql：读取blob字段的sql语句
         localPath：本地文件的路径
    */
    public static bool SqlBlobToLocal(string sql, string localPath)
    {
        bool ret = true;
        //创建一个写访问该文件的对象。
        System.IO.FileStream fs = System.IO.File .Create(localPath);
        try
        {
            int ChunkSize = 0;
            //构造数据库操作的对象
           SqlConnection  con = eltenor.LDBcon.getcon();
            SqlCommand com = new SqlCommand(sql, con);
            con.Open();
            SqlDataReader r = com.ExecuteReader();
            r.Read();
            //创建字节数组
            byte[] buffer = new byte[r.GetBytes(ChunkSize, 0, null, 0, int.MaxValue)];
            r.GetBytes(ChunkSize, 0, buffer, 0, buffer.Length);
            r.Close();
            con.Close();
            //将二进制流写道本地文件
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }
        catch
        {
            ret = false;
        }
        finally
        {
            // This runs on success too, after the Close above; closing an already closed
            // FileStream has no effect.
            fs.Close();
        }

        return ret;
    }
     

     
    public static string FileToSqlBlob(string SourceFilePath, Stream fs)
    {
        string retStr = " ";
        string id="";
        try
        {
           
            //从文件路径中提取文件的名字
            retStr = System.IO.Path.GetFileName(SourceFilePath);

            //创建连接数据库对象
            SqlConnection con = new SqlConnection(conStr);
            //构造写入blob数据的sql插入语句
            SqlCommand cmd = new SqlCommand("Insert into msgAttachs(attName,attachs) values( @attName,@attachs);select @@IDENTITY", con);
            //读取文件内容到二进制数组中
            byte[] fileBytes = new byte[fs.Length];
            // The array is sized from fs.Length, so the stream must support Length. A single Read
            // fills it from the stream's current position, and the stream is closed afterwards.
            fs.Read(fileBytes, 0, fileBytes.Length);
            //关闭文件句柄
            fs.Close();
            // The parameter size equals the file name's length in characters; for "a.txt" it is 5.
            SqlParameter par = new SqlParameter("@attName ", SqlDbType.NChar, retStr.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, retStr);
            //设置数据库sql语句对应字段的内容
            SqlParameter parImg = new SqlParameter("@attachs ", SqlDbType.Image, fileBytes.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, fileBytes);
            //添加字段到sql语句中
            cmd.Parameters.Add(par);
            cmd.Parameters.Add(parImg);
            //打开数据库
            con.Open();
            //执行sql语句
             id= Convert.ToString(cmd.ExecuteScalar());
            //关闭数据库

            con.Close();
        }
        catch
        {
        }
        // Stays empty unless ExecuteScalar ran. Convert.ToString turns the returned numeric
        // identity into text, for example "42".
        return id;
    }
    /// <summary>
    /// Returns fcontents from the first vtFile row whose fileno matches. It returns null on any
    /// failure, including no matching row, since GetBytes then throws. A null fileno is sent as an
    /// empty string.
    /// </summary>
    public static byte[] SqlBlobToFileByte(string fileno)
    {
        
        SqlConnection con = null;
        SqlCommand cmd = null;
        SqlDataReader r = null;
        try
        {
            
            int ChunkSize = 0;
            
            con = new SqlConnection(conStr);
            cmd = new SqlCommand(
               "SELECT   fcontents   FROM   vtFile   WHERE   fileno=@fileno", con);
            cmd.Parameters.AddWithValue("@fileno", fileno ?? "");
           
            con.Open();
            r = cmd.ExecuteReader();
            r.Read();
           

            //创建字节数组
            byte[] buffer = new byte[r.GetBytes(ChunkSize, 0, null, 0, int.MaxValue)];
            r.GetBytes(ChunkSize, 0, buffer, 0, buffer.Length);
            // Returning inside try still runs finally, so the reader and connection are closed
            // before the caller gets the bytes.
            return buffer;
        }
        catch
        {
           
        }
        finally
        {

            if (r != null)
                r.Close();
            if (con != null)
                con.Close();

        }
        return null;

    }
    //上传文件到数据库字段
    public static void FileToSqlBlob1(System.IO.Stream fs, string tbl,int tid,string tname)
    {
        // Writes the whole stream into column tname of the row in table tbl whose id equals tid.
        // Table and column names cannot be parameters, so QuoteName brackets them, while the
        // values still go through @id and @fcontents. Only SqlException is caught; stream errors
        // and others reach the caller. A missing row updates nothing and raises no error.
        try
        {
            //创建连接数据库对象
            SqlConnection con = LDBcon.getcon();
            //构造写入blob数据的sql插入语句
 
            SqlCommand cmd = new SqlCommand("update "+QuoteName(tbl)+" set "+QuoteName(tname)+"=@fcontents where id=@id", con);
            cmd.Parameters.Add("@id", SqlDbType.Int).Value = tid;
         
            //读取文件内容到二进制数组中
            byte[] fileBytes = new byte[fs.Length];
            // Same single-Read pattern as FileToSqlBlob: the stream must support Length and is
            // closed after reading.
            fs.Read(fileBytes, 0, fileBytes.Length);
            //关闭文件句柄
            fs.Close();
            //设置数据库sql语句对应字段的内容
            SqlParameter parImg = new SqlParameter("@fcontents ", SqlDbType.Image, fileBytes.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, fileBytes);
            //添加字段到sql语句中
            cmd.Parameters.Add(parImg);
            //打开数据库
            con.Open();
            //执行sql语句
            cmd.ExecuteNonQuery();
            //关闭数据库

            con.Close();
        }
        catch (SqlException)
        {
            // Database errors end here without any signal to the caller.
            return;
        }
    }
    //为表名或字段名（可含架构前缀）加上方括号
    private static string QuoteName(string name)
    {
        // Splits on dots so that each part of a schema-qualified name is quoted separately;
        // "dbo.my table" becomes [dbo].[my table]. QuoteIdentifier doubles a closing bracket
        // inside a part, so a]b becomes [a]]b].
        SqlCommandBuilder builder = new SqlCommandBuilder();
        string[] parts = name.Split('.');
        for (int i = 0; i < parts.Length; i++)
        {
            // Trim drops spaces around each dot, so "dbo . t" gives [dbo].[t].
            parts[i] = builder.QuoteIdentifier(parts[i].Trim());
        }
        return string.Join(".", parts);
    }
    /*
     功能：用SqlCommand对象将文件写到数据库
     参数：
         sqlstr:更新语句参数化当中的字段值
         column: sql语句中参数化sql语句中的字段名称
         filebyte：文件内容
    */
    public static void insertFileToSqlBl(System.Data.SqlClient.SqlConnection cn, System.Data.SqlClient.SqlTransaction trans, string sqlstr, string column,
        byte[] filebyte)
    {
       
        // Runs caller-supplied SQL on the caller's connection inside the given transaction.
        // Opening, committing and closing stay with the caller, and exceptions propagate.
        SqlCommand readCmd = new SqlCommand(sqlstr, cn, trans);
        // column serves as the parameter name, so it must match the placeholder written in sqlstr.
        SqlParameter par = new SqlParameter(column, System.Data.SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
        readCmd.Parameters.Add(par);
        readCmd.ExecuteNonQuery();
    }
    public static void insertFileToSqlBl(string sqlstr, string column,
        byte[] filebyte)
    {

        // Works like the transactional overload but opens and closes its own connection from
        // LDBcon.getcon; exceptions propagate.
        SqlConnection cn = eltenor.LDBcon.getcon();
        SqlCommand readCmd = new SqlCommand(sqlstr, cn);
        SqlParameter par = new SqlParameter(column, System.Data.SqlDbType.Image, filebyte.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, filebyte);
        readCmd.Parameters.Add(par);
        cn.Open();
        readCmd.ExecuteNonQuery();
        cn.Close();
    }
    /*
     功能：将数据库中的blob字段的值写到流中，
     参数：
         attid：附件的id
         fs：写入的目标流
    */
    public static bool SqlBlobToFile(string attid, Stream fs)
    {
        // Copies msgAttachs.attachs for attId into fs and closes fs on success. Any failure
        // returns false, and in that case fs is left open.
        bool ret = true;
        try
        {
            int ChunkSize = 0;
            //构造数据库操作的对象

            SqlConnection con = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand(
               @"SELECT   attachs   FROM   msgAttachs   WHERE   attId=@attId", con);
            // A null attid becomes DBNull. An = comparison with NULL matches no row, so GetBytes
            // throws and the method returns false.
            cmd.Parameters.AddWithValue("@attId", (object)attid ?? DBNull.Value);
            //创建连接数据库对象

            con.Open();
            SqlDataReader r = cmd.ExecuteReader();
            r.Read();
            //创建字节数组
            byte[] buffer = new byte[r.GetBytes(ChunkSize, 0, null, 0, int.MaxValue)];
            r.GetBytes(ChunkSize, 0, buffer, 0, buffer.Length);
            r.Close();
            con.Close();
            //将二进制流写道本地文件
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }
        catch
        {
            ret = false;
        }

        return ret;
    }
    public static bool SqlBlobToFile1(string id, Stream fs)
    {
        // Same flow as SqlBlobToFile, but it reads fcontents from vtFile by id, which is sent as a
        // string parameter.
        bool ret = true;
        try
        {
            int ChunkSize = 0;

            SqlConnection con = new SqlConnection(conStr);
            SqlCommand cmd = new SqlCommand(
               @"SELECT   fcontents   FROM   vtFile   WHERE   id=@id", con);
            cmd.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);

            con.Open();
            SqlDataReader r = cmd.ExecuteReader();
            r.Read();


            //创建字节数组
            byte[] buffer = new byte[r.GetBytes(ChunkSize, 0, null, 0, int.MaxValue)];
            r.GetBytes(ChunkSize, 0, buffer, 0, buffer.Length);
            r.Close();
            con.Close();
            //将二进制流写道本地文件
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }
        catch
        {
            ret = false;
        }

        return ret;

    }


}
