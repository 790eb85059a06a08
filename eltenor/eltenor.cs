/*
 * Provides the application's FTP operations: directory and file commands, existence and size
 * checks, plain copies, and transfers that encrypt files on upload and decrypt them on download.
 * When no credentials are passed in, they come from the ftplogin row flagged ftpdefault=1, read
 * through LDBcon. The three encrypting upload methods all write one layout. First come a 16-byte
 * IV and a 16-byte key salt in the clear. Then, under Rijndael in its default CBC mode with a
 * 256-bit key and PKCS7 padding, come the Int64 plaintext length, the FC_TAG marker, the plaintext
 * and its 32-byte SHA-256 hash. The three decrypting download methods read that layout back in the
 * same order, so CryptoHelp.password must hold the same value when a file is written and when it
 * is read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;
using eltenor;
/// <summary>
/// Static helpers for FTP commands and path strings; none of them keeps state between calls, and
/// each request is created, answered and closed inside its own method.
/// </summary>
public class sysftp
{
    /// <summary>   
    /// 相关ftp操作管理                 
    /// </summary>   
    /// <param Name="fatherftp">客户端Ftp路径</param>   
    /// <param Name="ftpUser">客户端Ftp账户</param>   
    /// <param Name="ftpPassWord">客户端Ftp密码</param>   
    /// <param Name="method">操作指令</param> 
    public static void FtpManager(string fatherftp, string ftpUser, string ftpPassWord, string method, Label error, string sucess)
    {
        // ftp操作对象
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        System.Net.FtpWebRequest sendFtp;
        // The method checks below are separate ifs on exact, case-sensitive strings; a value
        // matching none of them leaves FtpWebRequest at its default DownloadFile method, so the
        // call then only opens and closes a download response.
        sendFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
        // 操作方法
        if (method == "MakeDirectory")
        {
            // 创建文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;


        }
        if (method == "RemoveDirectory")
        {
            // 删除文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;


        }
        if (method == "DeleteFile")
        {
            // 删除文件
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;

        }

        // 设置用户方法
        sendFtp.Credentials = new System.Net.NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());


        // 操作方法
        System.Net.FtpWebResponse ftpFileResponse = (System.Net.FtpWebResponse)sendFtp.GetResponse();
        // The command runs when GetResponse is called above; an FTP error such as removing a
        // missing directory surfaces there as a WebException and reaches the caller, since nothing
        // here catches it.
        ftpFileResponse.Close();

    }
    /// <summary>
    /// Same steps as the overload above, without the Label and message arguments; both credentials
    /// are trimmed of surrounding whitespace before use.
    /// </summary>
    public static void FtpManager(string fatherftp, string ftpUser, string ftpPassWord, string method)
    {
        // ftp操作对象
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        System.Net.FtpWebRequest sendFtp;
        sendFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
        // 操作方法
        if (method == "MakeDirectory")
        {
            // 创建文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;


        }
        if (method == "RemoveDirectory")
        {
            // 删除文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;
        }
        if (method == "DeleteFile")
        {
            // 删除文件
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;

        }

        // 设置用户方法
        sendFtp.Credentials = new System.Net.NetworkCredential(ftpUser.Trim(), ftpPassWord.Trim());


        // 操作方法
        System.Net.FtpWebResponse ftpFileResponse = (System.Net.FtpWebResponse)sendFtp.GetResponse();
        ftpFileResponse.Close();

    }
    /// <summary>
    /// Reads the credentials from the default ftplogin row instead of taking them as arguments. The
    /// ftplogin column is read into ftpPassWord and the ftppwd column into ftpUser, and
    /// NetworkCredential receives them in that crossed order, so the login column ends up as the
    /// user name and the password column as the password.
    /// </summary>
    public static void FtpManager2(string fatherftp, string method, Label error, string sucess)
    {
        // ftp操作对象
        string ftpPassWord = getFtpUserPwd("ftplogin");
        string ftpUser = getFtpUserPwd("ftppwd");
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        System.Net.FtpWebRequest sendFtp;
        sendFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
        // 操作方法
        if (method == "MakeDirectory")
        {
            // 创建文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;


        }
        if (method == "RemoveDirectory")
        {
            // 删除文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;
        }
        if (method == "DeleteFile")
        {
            // 删除文件
            try
            {
                sendFtp.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
                
            }
            catch
            {

            }
            

        }

        // 设置用户方法
        sendFtp.Credentials = new System.Net.NetworkCredential(ftpPassWord.Trim(), ftpUser.Trim());


        // The FTP command is sent only here, and failures propagate to the caller as WebException.
        System.Net.FtpWebResponse ftpFileResponse = (System.Net.FtpWebResponse)sendFtp.GetResponse();
        ftpFileResponse.Close();


    }
    /// <summary>
    /// Same flow as FtpManager2 for callers that need neither a Label nor a message; the same
    /// crossed variable names map the ftplogin column to the user name.
    /// </summary>
    public static void FtpManager(string fatherftp, string method)
    {
        // ftp操作对象
        string ftpPassWord = getFtpUserPwd("ftplogin");
        string ftpUser = getFtpUserPwd("ftppwd");
        if (fatherftp.Substring(fatherftp.Length - 1, 1) == "/" || fatherftp.Substring(fatherftp.Length - 1, 1) == "\\")
        {
            fatherftp = fatherftp.Substring(0, fatherftp.Length - 1);
        }
        Uri uri = new Uri(fatherftp);
        System.Net.FtpWebRequest sendFtp;
        sendFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
        // 操作方法
        if (method == "MakeDirectory")
        {
            // 创建文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;


        }
        if (method == "RemoveDirectory")
        {
            // 删除文件夹
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;
        }
        if (method == "DeleteFile")
        {
            // 删除文件
            sendFtp.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
        }

        // 设置用户方法
        sendFtp.Credentials = new System.Net.NetworkCredential(ftpPassWord.Trim(), ftpUser.Trim());


        System.Net.FtpWebResponse ftpFileResponse = (System.Net.FtpWebResponse)sendFtp.GetResponse();
        ftpFileResponse.Close();


    }

    public static string addftpTail(string ftppath)
    {
        if (ftppath.Substring(ftppath.Length - 1, 1) != "/" && ftppath.Substring(ftppath.Length - 1, 1) != "\\")
        {
            return ftppath = ftppath + "/";
        }
        else
            return ftppath;



    }
    public static string cutftpTail(string ftppath)
    {
        if (ftppath.Substring(ftppath.Length - 1, 1) == "/" || ftppath.Substring(ftppath.Length - 1, 1) == "\\")
        {

            return ftppath = ftppath.Substring(0, ftppath.Length - 1);
        }
        else
            return ftppath;
    }
    /// <summary>
    /// Lists the path as a directory, with a trailing '/' forced by addftpTail, and returns true
    /// when the listing yields at least one line. An empty directory, a missing path, bad
    /// credentials and any other exception all give false, so the result cannot tell them apart.
    /// </summary>
    public static bool ftpFileExit(string ftppath, string ftpUserID, string ftpPassword)
    {
        bool fileExit = true;
        FtpWebRequest request = null;
        StreamReader streamReader = null;
        WebResponse response = null;
        try
        {
            request = (FtpWebRequest)FtpWebRequest.Create(new System.Uri(addftpTail(ftppath)));
            request.UseBinary = true;
            request.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            //获取文件，看该文件情况
            response = request.GetResponse();
            streamReader = new StreamReader(response.GetResponseStream());
            // Only the first line is read, and its content is not inspected; the test is just
            // whether the listing is non-empty.
            string str = streamReader.ReadLine();
            if (str != null)
            {
                fileExit = true;
            }
            else
                fileExit = false;

        }
        catch
        {
            fileExit = false;
        }

        finally
        {
            // The reader and the response are closed in finally, so the connection is released on
            // both the success path and the catch path.
            if (streamReader != null)
            {
                streamReader.Close();
            }
            if (response != null)
            {
                response.Close();
            }
        }

        return fileExit;

    }
    //获取ftp根目录
    public static string getFtppathRoot(string ftpPath)
    {
        string ftppathRoot = ftpPath.Trim();

        string catstr = ftppathRoot.Substring(6);

        string r = "\\";
        string w = "/";
        catstr = catstr.Replace(r, w);

        int ftphostlength = catstr.IndexOf("/");
        if (ftphostlength != -1)
            ftppathRoot = catstr.Substring(0, ftphostlength);
        else
            ftppathRoot = catstr;

        return "ftp://" + ftppathRoot;

    }
    /// <summary>
    /// Reads the column named by retVal from the ftplogin row flagged ftpdefault=1. Any ']' in the
    /// name is doubled so it stays inside the bracketed identifier, and a null name becomes an
    /// empty one. The same name is passed to LDBcon.comClassRetStr as the column to return.
    /// </summary>
    public static string getFtpUserPwd(string retVal)
    {
        string sql = "select [" + (retVal ?? "").Replace("]", "]]") + "] from ftplogin where ftpdefault=1";

        return LDBcon.comClassRetStr(sql, retVal);
    }
    //管理服务器文件，返回ftp的id
    public static string getfid(string ftpid)
    {
       List<string> ftppathlist = new List<string>();
        SqlConnection sqlcon = LDBcon.getcon();
        SqlCommand sqlcom = sqlcon.CreateCommand();
        sqlcom.CommandText = "select ftpPath from ftplogin";
        // The reader is drained and the reader and connection closed before any matching, so the
        // loop below works only on the in-memory list.
        sqlcon.Open();
        SqlDataReader sqldr = sqlcom.ExecuteReader();
        while (sqldr.Read())
        {
            ftppathlist.Add(sysftp.cutftpTail(Convert.ToString(sqldr[0]).Trim()));


        }
        sqldr.Close();
        sqlcon.Close();
        string ftppath = "";
        for (int i = 0; i < ftppathlist.Count; i++)
        {
            // The length test comes first so Substring never asks for more characters than ftpid
            // has. The last condition keeps only a strictly longer match, so among equal-length
            // matches the first row read stays.
            if (ftpid.Trim().Length >= ftppathlist[i].Length && ftppathlist[i] == ftpid.Trim().Substring(0, ftppathlist[i].Length) && ftppathlist[i].Length > ftppath.Length)
            {
                ftppath = ftppathlist[i].Trim();

            }
        }
        return ftppath;
    }
    /// <summary>
    /// Each of these three getters reads one column of the sys table; they differ only in the
    /// column name they request.
    /// </summary>
    public static string getPfileFtpAdmin()
    {

        return LDBcon.comClassRetStr("select pfileFtpAdmin from sys ", "pfileFtpAdmin");
    }
    public static string getPfileFtpPwd()
    {

        return LDBcon.comClassRetStr("select pfileFtpPwd from sys ", "pfileFtpPwd");
    }
    public static string getPfileFtp()
    {

        return LDBcon.comClassRetStr("select pfileFtp from sys ", "pfileFtp");
    }
}
/// <summary>
/// Provides encrypted FTP and local-file transfers plus plain FTP file operations. The encrypting
/// and decrypting methods share the layout fixed by FC_TAG, BUFFER_SIZE and CreateRijndael. Every
/// key derivation reads the public static password field, so that field is process-wide state that
/// must be set before any encrypt or decrypt call.
/// </summary>
public class CryptoHelp
{
    /// <summary>
    /// Shared by all calls; a file encrypted under one value can only be decrypted once the field
    /// is set to that same value again.
    /// </summary>
    public static string password = "";
    /// <summary>
    /// A single cryptographic generator, reused for every IV and salt that GenerateRandomBytes
    /// produces.
    /// </summary>
    private static RandomNumberGenerator rand = new RNGCryptoServiceProvider();

    /// <summary>
    /// Returns false on a length difference or at the first differing byte, and true only when
    /// every byte matches. The download methods use it to compare the computed SHA-256 hash with
    /// the hash stored at the end of the encrypted stream.
    /// </summary>
    private static bool CheckByteArrays(byte[] b1, byte[] b2)
    {
        if (b1.Length == b2.Length)
        {
            for ( Int32 i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                    return false;
            }

            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Written right after the length at the start of the encrypted section. On download, a
    /// different value after decryption, from a wrong password or damaged data, throws
    /// CryptoHelpException before any payload is read.
    /// </summary>
    private const UInt64 FC_TAG = 18158797384510146255;
    /// <summary>
    /// 0x20000 is 131072 bytes, the chunk size for copying through the crypto streams; downloadfile
    /// and downloadToWww also split the stored length by it into whole reads and a remainder.
    /// </summary>
    private const Int32 BUFFER_SIZE = 0x20000;

    /// <summary>
    /// Derives a 32-byte key from the password and salt with PasswordDeriveBytes, SHA256 and 1000
    /// iterations, so the same password and salt always rebuild the same key. The caller sets the
    /// IV; the block size stays at Rijndael's default 128 bits, which is why a 16-byte IV fits.
    /// </summary>
    private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
    {
        PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);
        SymmetricAlgorithm sma = Rijndael.Create();
        sma.KeySize = 256;
        sma.Key = pdb.GetBytes(32);
        sma.Padding = PaddingMode.PKCS7;
        return sma;
    }
    /// <summary>
    /// Returns count fresh random bytes; the upload methods call it twice, for a 16-byte IV and a
    /// 16-byte key salt.
    /// </summary>
    private static byte[] GenerateRandomBytes(Int32 count)
    {
        byte[] buffer = new byte[count];
        rand.GetBytes(buffer);
        return buffer;
    }
    /// <summary>
    /// Encrypts fs and uploads it to ftpPath with the default ftplogin credentials. The salts go
    /// straight to the request stream, and everything after them passes through csEncrypt. A second
    /// CryptoStream writing into Stream.Null only drives the SHA-256 hasher over the plaintext. For
    /// example, a 100-byte input gives 8+8+100+32 = 148 plaintext bytes, PKCS7 pads them to 160,
    /// and 192 bytes in all reach the server.
    /// </summary>
    public static void uploadfile(string ftpPath, Stream fs)
    {
        Stream requestStream = null;
        FileStream fstr = null;
        System.Net.FtpWebResponse uploadResponse = null;
        string ftpUser = sysftp.getFtpUserPwd("ftplogin");
        string ftpPassWord = sysftp.getFtpUserPwd("ftppwd");
        Uri uri = new Uri(ftpPath);
        System.Net.FtpWebRequest reqFTP;
        reqFTP = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
        reqFTP.Method = System.Net.WebRequestMethods.Ftp.UploadFile;        //设置方法  
        reqFTP.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
        requestStream = reqFTP.GetRequestStream();
        Stream stmt = requestStream;
        using (Stream sr = fs)
        {

            // The length is taken before reading and written into the header, so fs must report
            // Length and must not change size during the upload; downloads rely on it to find
            // where the payload ends and the hash begins.
            Int64 size = sr.Length;
            Int32 totalbytes = (Int32)size;
            byte[] buffer = new byte[BUFFER_SIZE];
            int iSize = -1;
            Int32 rem = 0;
            byte[] salt1 = GenerateRandomBytes(16);
            byte[] salt2 = GenerateRandomBytes(16);
           

            // salt2 feeds the key derivation and salt1 becomes the IV; both are written
            // unencrypted in this order, and the download methods read them back in the same
            // order.
            SymmetricAlgorithm sma = CreateRijndael(password, salt2);
            sma.IV = salt1;

            // Write the salt names to the output file    
            stmt.Write(salt1, 0, salt1.Length);
            stmt.Write(salt2, 0, salt2.Length);

            HashAlgorithm hasher = SHA256.Create();

            using (CryptoStream csEncrypt = new CryptoStream(stmt, sma.CreateEncryptor(), CryptoStreamMode.Write))
            {

                using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    // BinaryWriter writes the Int64 length and UInt64 tag little-endian into the
                    // encryptor, forming the 16-byte header that ReadInt64 and ReadUInt64 parse on
                    // download.
                    BinaryWriter bw = new BinaryWriter(csEncrypt);
                    bw.Write(size);
                    bw.Write(FC_TAG);

                    // Each chunk goes to both the encryptor and the hasher; the final Read returns
                    // 0, which ends the loop after a zero-length write.
                    do
                    {
                        iSize = sr.Read(buffer, 0, buffer.Length);
                        rem += iSize;
                        csEncrypt.Write(buffer, 0, iSize);
                        csHasher.Write(buffer, 0, iSize);
                    } while (iSize > 0);
                    // The hasher stream must be closed before hasher.Hash is read, because closing
                    // runs the final hash transform and Hash throws until then.
                    csHasher.Flush();
                    csHasher.Close();

                    byte[] hashBytes = hasher.Hash;
                    csEncrypt.Write(hashBytes, 0, hashBytes.Length);
                    csEncrypt.Flush();
                    // Closing the encryptor writes the last padded block and also closes the
                    // underlying request stream, so the later Close calls on that stream send
                    // nothing more.
                    csEncrypt.Close();
                    sr.Flush();
                    sr.Close();
                }
            }


        }
        requestStream.Close();

        // Calling GetResponse after the request stream is closed completes the upload and brings
        // back the server's reply or error.
        uploadResponse = (System.Net.FtpWebResponse)reqFTP.GetResponse();


        stmt.Flush(); // 写缓存中的数据
        stmt.Close(); // 一定关闭请求流

        fs.Close();
        if (uploadResponse != null)
            uploadResponse.Close();
        if (fstr != null)
            fstr.Close();

        if (requestStream != null)
            requestStream.Close();

    }

    /// <summary>   
    /// 从ftp下载文件信息到内存中
    /// </summary>   
    /// <param name="ftpUser">ftp用户</param>   
    /// <param name="ftpPassWord">ftp密码</param>   
    /// <param name="ftpPath">ftp文件路径</param>   
    public static byte[] Clientdownloadfile(string ftpUser, string ftpPassWord, string ftpPath)
    {


        #region download

        Stream ftpStream = null;

        FileStream outputStream = null;


        StreamReader reader = null;

        // Downloads an encrypted file and returns the decrypted payload in memory instead of
        // writing it to disk. The credentials are arguments, while the key still derives from the
        // static password field.
        System.Net.FtpWebRequest reqFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(ftpPath);

        reqFtp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
        reqFtp.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
        System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)reqFtp.GetResponse();
        ftpStream = ftpResponse.GetResponseStream();
        Stream stmt = ftpStream;
        byte[] buffer = new byte[BUFFER_SIZE];
        int iSize = -1;

            //读取随机数
        byte[] salt1 = new byte[16];
        // The first 32 bytes are read in the clear, IV then key salt, in the order the upload
        // methods wrote them.
        stmt.Read(salt1, 0, 16);
        byte[] salt2 = new byte[16];
        stmt.Read(salt2, 0, 16);
        SymmetricAlgorithm sma = CreateRijndael(password, salt2);
        sma.IV = salt1;

        long size = -1;
        byte[] fstr = null;
        using (CryptoStream csDecrypt = new CryptoStream(stmt, sma.CreateDecryptor(), CryptoStreamMode.Read))
        {
            HashAlgorithm hasher = SHA256.Create();
            using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
            {

                //从随时数中读取
                BinaryReader br = new BinaryReader(csDecrypt);
                // The header decrypts to the original length and the tag; a tag mismatch throws
                // before the payload array is allocated.
                size = br.ReadInt64();
                UInt64 tag = br.ReadUInt64();
                if (FC_TAG != tag)
                    throw new CryptoHelpException("文件被破坏");

                Int64 numReads = size / BUFFER_SIZE;
                Int64 slack = size % BUFFER_SIZE;


                // The whole payload is held in one array sized from the header, so the file must
                // fit in memory.
                fstr = new Byte[size];

                csDecrypt.Read(fstr, 0, Convert.ToInt32(fstr.Length));
                csHasher.Write(fstr, 0, fstr.Length);

                csHasher.Flush();
                csHasher.Close();

                // hasher.Hash covers exactly the bytes read above. The next 32 decrypted bytes are
                // the stored hash, and a short read or any differing byte throws
                // CryptoHelpException.
                byte[] hashBytes = hasher.Hash;
                byte[] curHashBytes = new byte[hasher.HashSize / 8];
                iSize = csDecrypt.Read(curHashBytes, 0, curHashBytes.Length);
                if (iSize != curHashBytes.Length || !CheckByteArrays(hashBytes, curHashBytes))
                    throw new CryptoHelpException("文件被破坏");


            }
        }

        ftpStream.Flush();
        ftpStream.Close();
        if (reader != null)
        {
            reader.Close();
        }
        else
        {
            if (ftpStream != null)
            {
                ftpStream.Close();
            }

            if (outputStream != null)
            {
                outputStream.Close();
            }
        }
        return fstr;
        #endregion
    }

    /// <summary>
    /// Copies a stream into a new array sized by its Length with a single Read, then closes it. The
    /// stream must support Length, and the caller cannot use it afterwards.
    /// </summary>
    public static byte[] getStreamBytes(Stream fs)
    {
        Stream ftpStream = fs;
        Int64 size = fs.Length;
        int offset;
        byte[] ss = new byte[size];
        try
        {
            offset = ftpStream.Read(ss, 0, ss.Length);

            ftpStream.Close();
        }
        finally
        {

            if (ftpStream != null)
            {
                ftpStream.Close();
            }
        }
        return ss;

    }
    /// <summary>
    /// Writes the same encrypted layout as uploadfile to a local file created or truncated at
    /// toServerPath. Closing csEncrypt closes that file too, and the input stream fs is closed
    /// before returning.
    /// </summary>
    public static void uploadfileToWww(string toServerPath, Stream fs)
    {
        Stream requestStream = File.Create(toServerPath);
      
        Stream stmt = requestStream;
        using (Stream sr = fs)
        {

            Int64 size = sr.Length;
            Int32 totalbytes = (Int32)size;
            byte[] buffer = new byte[BUFFER_SIZE];
            int iSize = -1;
            Int32 rem = 0;
            byte[] salt1 = GenerateRandomBytes(16);
            byte[] salt2 = GenerateRandomBytes(16);


            SymmetricAlgorithm sma = CreateRijndael(password, salt2);
            sma.IV = salt1;

            // Write the salt names to the output file    
            stmt.Write(salt1, 0, salt1.Length);
            stmt.Write(salt2, 0, salt2.Length);

            HashAlgorithm hasher = SHA256.Create();

            using (CryptoStream csEncrypt = new CryptoStream(stmt, sma.CreateEncryptor(), CryptoStreamMode.Write))
            {

                using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    BinaryWriter bw = new BinaryWriter(csEncrypt);
                    bw.Write(size);
                    bw.Write(FC_TAG);

                    do
                    {
                        iSize = sr.Read(buffer, 0, buffer.Length);
                        rem += iSize;
                        csEncrypt.Write(buffer, 0, iSize);
                        csHasher.Write(buffer, 0, iSize);
                    } while (iSize > 0);
                    csHasher.Flush();
                    csHasher.Close();

                    byte[] hashBytes = hasher.Hash;
                    csEncrypt.Write(hashBytes, 0, hashBytes.Length);
                    csEncrypt.Flush();
                    csEncrypt.Close();
                    sr.Flush();
                    sr.Close();
                    fs.Close();
                }
            }
        }
    }

    /// <summary>
    /// Same encryption and upload as uploadfile, but with caller-supplied credentials and a
    /// FileStream input. The try/finally closes the response and request stream even when the
    /// transfer throws, and the using block disposes the input file.
    /// </summary>
    public static void uploadfile2(string ftpUser, string ftpPassWord, string ftpPath, FileStream fstr)
    {
        #region upload
        Stream requestStream = null;
        FileStream fs = null;
        System.Net.FtpWebResponse uploadResponse = null;
        try
        {
            Uri uri = new Uri(ftpPath);
            System.Net.FtpWebRequest reqFTP;
            reqFTP = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
            reqFTP.Method = System.Net.WebRequestMethods.Ftp.UploadFile;        //设置方法  
            reqFTP.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
            requestStream = reqFTP.GetRequestStream();
            Stream stmt = requestStream;
            using (FileStream sr = fstr)
            {

                Int64 size = sr.Length;
                Int32 totalbytes = (Int32)size;
                byte[] buffer = new byte[BUFFER_SIZE];
                int iSize = -1;
                Int32 rem = 0;
                byte[] salt1 = GenerateRandomBytes(16);
                byte[] salt2 = GenerateRandomBytes(16);


                SymmetricAlgorithm sma = CreateRijndael(password, salt2);
                sma.IV = salt1;

                // Write the salt names to the output file    
                stmt.Write(salt1, 0, salt1.Length);
                stmt.Write(salt2, 0, salt2.Length);

                HashAlgorithm hasher = SHA256.Create();

                using (CryptoStream csEncrypt = new CryptoStream(stmt, sma.CreateEncryptor(), CryptoStreamMode.Write))
                {

                    using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                    {
                        BinaryWriter bw = new BinaryWriter(csEncrypt);
                        bw.Write(size);
                        bw.Write(FC_TAG);

                        do
                        {
                            iSize = sr.Read(buffer, 0, buffer.Length);
                            rem += iSize;
                            csEncrypt.Write(buffer, 0, iSize);
                            csHasher.Write(buffer, 0, iSize);
                        } while (iSize > 0);
                        csHasher.Flush();
                        csHasher.Close();

                        byte[] hashBytes = hasher.Hash;
                        csEncrypt.Write(hashBytes, 0, hashBytes.Length);
                        csEncrypt.Flush();
                        csEncrypt.Close();

                    }
                }


            }
            // The request stream is closed before GetResponse, so the server sees the end of the
            // data and replies.
            requestStream.Close();

            uploadResponse = (System.Net.FtpWebResponse)reqFTP.GetResponse();
            stmt.Flush(); // 写缓存中的数据
            stmt.Close(); // 一定关闭请求流
        }
        finally
        {
            if (uploadResponse != null)
                uploadResponse.Close();
            if (fs != null)
                fs.Close();

            if (requestStream != null)
                requestStream.Close();

        }
        #endregion
    }
    // 删除FTP文件方法  
    /// <summary>
    /// 删除Ftp文件方法
    /// </summary>
    /// <param name="fpath">被删除ftp文件的彻底路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>    
    public static void deleteFtpFile(string fpath) // This method for delete a file on Ftp
    {
        // As in FtpManager2, the ftplogin column lands in ftpPassWord and is passed as the user
        // name, with the ftppwd column as the password. Errors from the lookup or from GetResponse
        // propagate to the caller.
        string ftpPassWord = sysftp.getFtpUserPwd("ftplogin");
        string ftpUser = sysftp.getFtpUserPwd("ftppwd");
        Uri uri = new Uri(fpath);
        FtpWebRequest ftpRequest = (FtpWebRequest)FtpWebRequest.Create(uri);
        ftpRequest.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
        ftpRequest.Credentials = new System.Net.NetworkCredential(ftpPassWord, ftpUser);

         FtpWebResponse ftpresponse = (FtpWebResponse)ftpRequest.GetResponse();
         ftpresponse.Close();
          
        
    }
    /// <summary>
    /// ftp删除文件，不提示
    /// </summary> 
    /// <param name="fpath"></param>
    /// <returns></returns>
    public static bool deleteFtpFile_return(string fpath) 
    {
        // Same delete as deleteFtpFile, except that every failure, including a credential lookup
        // error or a malformed path, becomes false, and success becomes true.
        try
        {
            string ftpPassWord = sysftp.getFtpUserPwd("ftplogin");
            string ftpUser = sysftp.getFtpUserPwd("ftppwd");
            Uri uri = new Uri(fpath);
            FtpWebRequest ftpRequest = (FtpWebRequest)FtpWebRequest.Create(uri);
            ftpRequest.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
            ftpRequest.Credentials = new System.Net.NetworkCredential(ftpPassWord, ftpUser);

            FtpWebResponse ftpresponse = (FtpWebResponse)ftpRequest.GetResponse();
            ftpresponse.Close();
        }
        catch
        {
            
            
            return false;
        }
        return true;
    }
    /// <summary>
    /// 从ftp服务器上下载文件的功能
    /// </summary>
    /// <param name="ftpURI">ftp彻底路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>
    /// <param name="filePath">待保存到本地硬盘期财北东的路径</param>
    /// <returns></returns>
    public static bool Download_ftpFile(string ftpURI, string filePath) //用于Form客户端
    {
        string ftpUser = sysftp.getFtpUserPwd("ftplogin");  // ftp 用户名  


        string ftpPassWord = sysftp.getFtpUserPwd("ftppwd"); // ftp 密码  
        FtpWebRequest request;
        FileStream outputStream = null;
        FtpWebResponse response = null;

        // Download the file in 2 KB chunks
        try
        {
              // Copies the remote file byte for byte to filePath without decrypting it. The local
              // file is created or truncated before the request is sent, and any exception makes
              // the method return false.
              outputStream = new FileStream(filePath, FileMode.Create);

        request = (FtpWebRequest)WebRequest.Create(new Uri(ftpURI));
        request.Method = WebRequestMethods.Ftp.DownloadFile;
        request.UseBinary = true;
        request.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
        response = (FtpWebResponse)request.GetResponse();
        Stream ftpStream = response.GetResponseStream();
        long cl = response.ContentLength;
        int bufferSize = 2048;
        int readCount;
        byte[] buffer = new byte[bufferSize];
        readCount = ftpStream.Read(buffer, 0, bufferSize);


        while (readCount > 0)
        {
            outputStream.Write(buffer, 0, readCount);
            readCount = ftpStream.Read(buffer, 0, bufferSize);
        }

        ftpStream.Close();
        outputStream.Close();
        response.Close();
        return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            // finally repeats the Close calls from the success path, so the file and the response
            // are also released when an exception leads to returning false.
            if (outputStream != null)
                outputStream.Close();
            if (response != null)
                response.Close();
        }
    }
    // 从ftp下载文件方法，用于遍历所得的文件ftp路经
    /// <summary>  
    /// 下载ftp文件  
    /// </summary>  
    /// <param name="ftpUser">ftp用户名</param>  
    /// <param name="ftpPassWord">ftp密码</param>  
    /// <param name="ftpPath">待下载文件,ftp彻底路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>  
    /// <param name="filePath">存放到本地的硬盘地址</param>  

    public static void downloadfile(string ftpUser, string ftpPassWord, string ftpPath, string filePath)
    {
        Stream ftpStream = null;

        FileStream outputStream = null;

        StreamReader reader = null;

        try
        {
            // Downloads an encrypted file and writes the decrypted payload to filePath. After the
            // 32 clear bytes and the 16-byte header, the length is split into full BUFFER_SIZE
            // reads plus a remainder. For example, a 300000-byte payload gives numReads = 300000 /
            // 131072 = 2 and slack = 300000 - 262144 = 37856, so two full reads and one 37856-byte
            // read consume exactly the payload.
            System.Net.FtpWebRequest reqFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(ftpPath);

            reqFtp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
            reqFtp.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
            System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)reqFtp.GetResponse();
            ftpStream = ftpResponse.GetResponseStream();

            Stream stmt = ftpStream;
            using (FileStream fstr = File.Create(filePath))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int iSize = -1;
                int offset = 0;
                int totalbytes = 0;
                byte[] salt1 = new byte[16];
                stmt.Read(salt1, 0, 16);
                byte[] salt2 = new byte[16];
                stmt.Read(salt2, 0, 16);
                SymmetricAlgorithm sma = CreateRijndael(password, salt2);
                sma.IV = salt1;
                offset = 32;


                long size = -1;
                using (CryptoStream csDecrypt = new CryptoStream(stmt, sma.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    HashAlgorithm hasher = SHA256.Create();
                    using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                    {

                        //从随时数中读取
                        BinaryReader br = new BinaryReader(csDecrypt);
                        size = br.ReadInt64();
                        UInt64 tag = br.ReadUInt64();
                        if (FC_TAG != tag)
                            throw new CryptoHelpException("文件被破坏");

                        Int64 numReads = size / BUFFER_SIZE;
                        Int64 slack = size % BUFFER_SIZE;



                        // Reading by count rather than to the end of the stream keeps the trailing
                        // 32-byte hash out of the output file: the loop and the slack read
                        // together request exactly size bytes.
                        for (int i = 0; i < numReads; ++i)
                        {
                            iSize = csDecrypt.Read(buffer, 0, buffer.Length);


                            fstr.Write(buffer, 0, iSize);

                            csHasher.Write(buffer, 0, iSize);
                            offset += iSize;
                            totalbytes += iSize;

                        }



                        if (slack > 0)
                        {
                            iSize = csDecrypt.Read(buffer, 0, (Int32)slack);
                            fstr.Write(buffer, 0, iSize);
                            csHasher.Write(buffer, 0, iSize);
                            offset += iSize;
                            totalbytes += iSize;

                        }


                        // The output file is flushed and closed before the hash is compared, so a
                        // mismatch throws after the decrypted bytes are already on disk.
                        csHasher.Flush();
                        csHasher.Close();
                        fstr.Flush();
                        fstr.Close();

                        byte[] hashBytes = hasher.Hash;
                        byte[] curHashBytes = new byte[hasher.HashSize / 8];
                        iSize = csDecrypt.Read(curHashBytes, 0, curHashBytes.Length);
                        if (iSize != curHashBytes.Length || !CheckByteArrays(hashBytes, curHashBytes))
                            throw new CryptoHelpException("文件被破坏");




                    }
                }

                // totalbytes sums what each Read actually returned; if any read came back short,
                // the sum differs from the header length and CryptoHelpException is thrown.
                if (totalbytes != size)
                    throw new CryptoHelpException("文件大小不匹配");
            }


            stmt.Flush();
            stmt.Close();
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            else
            {
                if (ftpStream != null)
                {
                    ftpStream.Close();
                }

                if (outputStream != null)
                {
                    outputStream.Close();
                }
            }
        }

    }
    /// <summary>
    /// Same decryption, tag, hash and length checks as downloadfile, with the same split of size
    /// into numReads and slack. There is no try/finally, so the closing calls at the end run only
    /// when every step succeeds.
    /// </summary>
    public static void downloadToWww(string ftpUser, string ftpPassWord, string ftpPath, string filePath)
    {
        Stream ftpStream = null;

        FileStream outputStream = null;

        StreamReader reader = null;

       
            System.Net.FtpWebRequest reqFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(ftpPath);

            reqFtp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
            reqFtp.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
            System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)reqFtp.GetResponse();
            ftpStream = ftpResponse.GetResponseStream();

            Stream stmt = ftpStream;
            using (FileStream fstr = File.Create(filePath))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int iSize = -1;
                int offset = 0;
                int totalbytes = 0;
                byte[] salt1 = new byte[16];
                stmt.Read(salt1, 0, 16);
                byte[] salt2 = new byte[16];
                stmt.Read(salt2, 0, 16);
                SymmetricAlgorithm sma = CreateRijndael(password, salt2);
                sma.IV = salt1;
                offset = 32;


                long size = -1;
                using (CryptoStream csDecrypt = new CryptoStream(stmt, sma.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    HashAlgorithm hasher = SHA256.Create();
                    using (CryptoStream csHasher = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                    {

                        //从随时数中读取
                        BinaryReader br = new BinaryReader(csDecrypt);
                        size = br.ReadInt64();
                        UInt64 tag = br.ReadUInt64();
                        if (FC_TAG != tag)
                            throw new CryptoHelpException("文件被破坏");

                        Int64 numReads = size / BUFFER_SIZE;
                        Int64 slack = size % BUFFER_SIZE;



                        for (int i = 0; i < numReads; ++i)
                        {
                            iSize = csDecrypt.Read(buffer, 0, buffer.Length);


                            fstr.Write(buffer, 0, iSize);

                            csHasher.Write(buffer, 0, iSize);
                            offset += iSize;
                            totalbytes += iSize;

                        }



                        if (slack > 0)
                        {
                            iSize = csDecrypt.Read(buffer, 0, (Int32)slack);
                            fstr.Write(buffer, 0, iSize);
                            csHasher.Write(buffer, 0, iSize);
                            offset += iSize;
                            totalbytes += iSize;

                        }


                        csHasher.Flush();
                        csHasher.Close();
                        fstr.Flush();
                        fstr.Close();

                        byte[] hashBytes = hasher.Hash;
                        byte[] curHashBytes = new byte[hasher.HashSize / 8];
                        iSize = csDecrypt.Read(curHashBytes, 0, curHashBytes.Length);
                        if (iSize != curHashBytes.Length || !CheckByteArrays(hashBytes, curHashBytes))
                            throw new CryptoHelpException("文件被破坏");




                    }
                }

                if (totalbytes != size)
                    throw new CryptoHelpException("文件大小不匹配");
            }


            stmt.Flush();
            stmt.Close();
        
        if (reader != null)
        {
            reader.Close();
        }
        else
        {
            if (ftpStream != null)
            {
                ftpStream.Close();
            }

            if (outputStream != null)
            {
                outputStream.Close();
            }
        }

    }
    /// <summary>  
    /// 上传文件到ftp(用于个人文件引用)  
    /// </summary>  
    /// <param name="ftpUser">来源服务器用户的ftp上的用户名</param>
    /// <param name="ftpPassWord">来源服务器用户的ftp上的密码</param> 
    /// <param name="ftpPath">来源服务器用户ftp路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>  
    /// <param name="ftpUser2">目标服务器用户的ftp上的用户名</param> 
    /// <param name="ftpPassWord2">目标服务器用户的ftp上的密码</param> 
    /// <param name="ftpPath2">目标服务器用户ftp路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>  
    public static void PfileCrate(string ftpUser, string ftpPassWord, string ftpPath,
         string ftpUser2, string ftpPassWord2, string ftpPath2)
    {
        #region download

        Stream ftpStream = null;

        FileStream outputStream = null;

        Stream requestStream = null;

        try
        {
            // Relays a file from one FTP account to another in 2048-byte chunks without decrypting
            // it, so an encrypted file keeps its layout and still needs the same password. The
            // download response is opened first, and its stream is read while the upload request
            // stream is written.
            System.Net.FtpWebRequest reqFtp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(ftpPath);

            reqFtp.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;

            reqFtp.Credentials = new System.Net.NetworkCredential(ftpUser, ftpPassWord);
            System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)reqFtp.GetResponse();
            ftpStream = ftpResponse.GetResponseStream();
            #endregion
            #region upload

            Uri uri = new Uri(ftpPath2);
            System.Net.FtpWebRequest reqFTP;
            reqFTP = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
            reqFTP.Method = System.Net.WebRequestMethods.Ftp.UploadFile;        //设置方法  
            reqFTP.Credentials = new System.Net.NetworkCredential(ftpUser2, ftpPassWord2);
            requestStream = reqFTP.GetRequestStream();

            Stream stmt = requestStream;
            int bufferSize = 2048;
            int readCount;
            byte[] buffer = new byte[bufferSize];
            readCount = ftpStream.Read(buffer, 0, bufferSize);


            while (readCount > 0)
            {
                stmt.Write(buffer, 0, readCount);
                readCount = ftpStream.Read(buffer, 0, bufferSize);
            }

            // Closing the request stream marks the end of the uploaded data.
            stmt.Close();
        }
        finally
        {

            if (ftpStream != null)
            {
                ftpStream.Close();
            }

            if (outputStream != null)
            {
                outputStream.Close();
            }
            if (requestStream != null)
                requestStream.Close();
        }

        #endregion
    }

    /// <summary>  
    /// 获取文件大小  
    /// </summary>  
    /// <param name="ftpUser">ftp用户名</param>  
    /// <param name="ftpPassWord">ftp密码</param>  
    /// <param name="ftpPath">待下载文件,ftp彻底路径，如：“ftp:/yourserver/文件目录号/文件名.123”</param>  
    /// <returns>文件大小，单位bytes</returns>  
    public static Int64 getFtpFileLength(string ftpUser, string ftpPassWord, string ftpPath)
    {
        // Sends the FTP SIZE command and returns response.ContentLength. Any failure is swallowed
        // and 0 returned, so a zero result can mean an empty file, a missing file or an
        // unreachable server.
        Int64 fileLength = 0;
        // 如果下载线路通畅并且文件存在的话才返回文件大小  
        try
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpPath);

            request.Method = WebRequestMethods.Ftp.GetFileSize;
            request.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            fileLength = response.ContentLength;
            response.Close();

        }
        catch
        {
        }
        return fileLength;
    }
}
