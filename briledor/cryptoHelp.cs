/*
 * Encrypts files while uploading them over FTP and decrypts them while downloading, using one
 * layout in both directions. An upload writes a random 16-byte IV and a random 16-byte salt in
 * clear. Then, through a Rijndael encryptor keyed from the password and salt, it writes the
 * plaintext length, the FC_TAG marker, the file bytes and a SHA-256 hash of those bytes.
 * downloadfile reads the same fields in the same order and throws CryptoHelpException when the
 * marker, hash or byte count disagree.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Net;

public class CryptoHelp
{
	public CryptoHelp()
	{
	}

    /// <summary>
    /// Marker written just after the length inside the encrypted part. downloadfile compares it
    /// before writing any file data, so a wrong password or a damaged header is normally caught
    /// early.
    /// </summary>
    private const ulong FC_TAG = 18158797384510146255UL;
    /// <summary>
    /// Chunk size of 131072 bytes, used for upload reads and for splitting a download into whole
    /// chunks plus a remainder.
    /// </summary>
    private const int BUFFER_SIZE = 128 * 1024;
    /// <summary>
    /// One shared generator supplies every IV and salt.
    /// </summary>
    private static RandomNumberGenerator rand = new RNGCryptoServiceProvider();

    /// <summary>
    /// 比较两个字节数组的内容是否相同
    /// </summary>
    /// <param byte="b1"一个字节数组>
    /// <param byte="b2"另一个字节数组>
    private static bool CheckByteArrays(byte[] b1, byte[] b2)
    {
        // Arrays of different length are unequal without any byte comparison; otherwise the first
        // differing byte returns false.
        if (b1.Length == b2.Length)
        {
            for (int i = 0; i < b1.Length; ++i)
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
    /// 使用 Rijndael 算法创建 SymmetricAlgorithm
    /// 算法 （密钥长度=256 位，数据块长度=128 位）
    /// </summary>
    /// <param name="password">密码</param>
    /// <param name="salt">salt</param>
    /// <returns>返回SymmetricAlgorithm</returns>
    private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
    {
        // The same password and salt always derive the same key, which is why the salt travels in
        // clear ahead of the ciphertext.
        PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);

        SymmetricAlgorithm sma = Rijndael.Create();
        // KeySize is set before Key so that the 32 derived bytes (256 bits) are accepted. The
        // block size stays at Rijndael's default of 128 bits, which matches the 16-byte IV.
        sma.KeySize = 256;
        sma.Key = pdb.GetBytes(32);
        // PKCS7 pads the last block, so the ciphertext is 1 to 16 bytes longer than the n + 48
        // bytes it encrypts: 8 for the length, 8 for the marker, n of data and 32 for the hash.
        sma.Padding = PaddingMode.PKCS7;

        return sma;
    }

    /// <summary>
    /// 生成随机字节序列
    /// </summary>
    /// <param name="count">所生成的随机字节序列长度</param>
    /// <returns>包含随机字节的数组</returns>
    private static byte[] GenerateRandomBytes(int count)
    {
        byte[] bytes = new byte[count];
        rand.GetBytes(bytes);

        return bytes;
    }

    /// <summary>
    /// 上传文件至FTP上
    /// </summary>
    /// <param name="ftpUser">FTP 用户名</param>
    /// <param name="ftpPassword">FTP 密码</param>
    /// <param name="ftpPath">FTP 上存储文件的完整路径</param>
    /// <param name="filepath">文件路径</param>
    /// <param name="password">加密口令</param>
    public static void uploadfile(string ftpUser, string ftpPassWord, string ftpPath, string filepath, string password)
    {
        Stream requestStream = null;
        FileStream fs = null;
        FtpWebResponse ftpRes = null;
        // A malformed ftpPath throws UriFormatException here, before any network call.
        Uri uri = new Uri(ftpPath);

        //设置FTP命令 设置所要执行的FTP命令，
        FtpWebRequest ftpReq = (FtpWebRequest)FtpWebRequest.Create(uri);

        //指定执行什么命令
        ftpReq.Method = WebRequestMethods.Ftp.UploadFile;

        //指定FTP所使用的用户名和密码
        ftpReq.Credentials = new NetworkCredential(ftpUser, ftpPassWord);

        //Ftp写入流，写入FTP对象流中
        requestStream = ftpReq.GetRequestStream();
        Stream stream = requestStream;
        using (FileStream inputStream = File.OpenRead(filepath))
        {
            // This length goes into the header; downloadfile relies on it to know exactly how many
            // data bytes follow.
            long fileLength = inputStream.Length;
            int fileLen = (int)fileLength;
            byte[] buffer = new byte[BUFFER_SIZE];
            int readCount = -1;
            int writeCount = 0;

            // A fresh IV and salt on each upload make two uploads of the same file with the same
            // password produce different bytes.
            byte[] iv = GenerateRandomBytes(16);
            byte[] salt = GenerateRandomBytes(16);
            SymmetricAlgorithm sma = CreateRijndael(password, salt);
            sma.IV = iv;

            //先把iv和salt写入流中
            stream.Write(iv, 0, iv.Length);
            // The order matters: downloadfile reads the IV first and the salt second, both
            // unencrypted.
            stream.Write(salt, 0, salt.Length);

            //声明hash算法
            HashAlgorithm ha = SHA256.Create();

            //声明输入流
            using (CryptoStream cs = new CryptoStream(stream, sma.CreateEncryptor(), CryptoStreamMode.Write))
            {
                //用以计算 hash 的流
                using (CryptoStream cs2 = new CryptoStream(System.IO.Stream.Null, ha, CryptoStreamMode.Write))
                {
                    // BinaryWriter emits the length and the marker as 8-byte little-endian values
                    // into the encryptor. It is never disposed, so it does not close cs.
                    BinaryWriter bw = new BinaryWriter(cs);
                    bw.Write(fileLength);
                    bw.Write(FC_TAG);
                    // Each chunk feeds both the encryptor and the hash stream; for example, a
                    // 300000-byte file is read as 131072, 131072 and 37856 bytes.
                    while ((readCount = inputStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        cs.Write(buffer, 0, readCount);
                        cs2.Write(buffer, 0, readCount);
                        writeCount += readCount;
                    }
                    cs2.Flush();
                    // Closing cs2 finalizes the hash, and ha.Hash is only available after that.
                    cs2.Close();

                    byte[] hash = ha.Hash;
                    // The 32-byte hash is encrypted along with the data, after the last data byte.
                    cs.Write(hash, 0, hash.Length);
                    cs.Flush();
                    // Closing cs writes the final padded block and also closes the FTP request
                    // stream beneath it.
                    cs.Close();
                }
            }
        }

        requestStream.Close();
        // The upload is confirmed by GetResponse once the request stream is closed; FTP errors
        // surface here as WebException.
        ftpRes = (FtpWebResponse)ftpReq.GetResponse();

        stream.Flush();
        stream.Close();

        if (ftpRes != null)
            ftpRes.Close();

        if (fs != null)
            fs.Close();

        if (requestStream != null)
            requestStream.Close();
    }

    /// <summary>
    /// 上传文件至FTP上
    /// </summary>
    /// <param name="ftpPath">FTP 上存储文件的完整路径</param>
    /// <param name="fs">文件流</param>
    /// <param name="password">加密口令</param>
    public static void uploadfile(string ftpPath, Stream fs, string password)
    {
        Stream requestStream = null;
        FileStream ffs = null;
        FtpWebResponse ftpRes = null;
        string ftpUser, ftpPassWord;
        // The user name and password come from the ftplogin row whose root matches ftpPath.
        ftpUser = briledor.dbClass.sysFtp.getFtpUserPwd(ftpPath, "ftplogin");
        ftpPassWord = briledor.dbClass.sysFtp.getFtpUserPwd(ftpPath, "ftppwd");
        Uri uri = new Uri(ftpPath);

        //设置FTP命令 设置所要执行的FTP命令，
        FtpWebRequest ftpReq = (FtpWebRequest)FtpWebRequest.Create(uri);

        //指定执行什么命令
        ftpReq.Method = WebRequestMethods.Ftp.UploadFile;

        //指定FTP所使用的用户名和密码
        ftpReq.Credentials = new NetworkCredential(ftpUser, ftpPassWord);

        //Ftp写入流，写入FTP对象流中
        requestStream = ftpReq.GetRequestStream();
        Stream stream = requestStream;
        // The using block disposes the caller's stream, so it cannot be reused after this call.
        using (Stream inputStream = fs)
        {
            // fs must support Length, because the length is written into the header.
            long fileLength = inputStream.Length;
            int fileLen = (int)fileLength;
            byte[] buffer = new byte[BUFFER_SIZE];
            int readCount = -1;
            int writeCount = 0;

            byte[] iv = GenerateRandomBytes(16);
            byte[] salt = GenerateRandomBytes(16);
            SymmetricAlgorithm sma = CreateRijndael(password, salt);
            sma.IV = iv;

            //先把iv和salt写入流中
            stream.Write(iv, 0, iv.Length);
            stream.Write(salt, 0, salt.Length);

            //声明hash算法
            HashAlgorithm ha = SHA256.Create();

            //声明输入流
            using (CryptoStream cs = new CryptoStream(stream, sma.CreateEncryptor(), CryptoStreamMode.Write))
            {
                //用以计算 hash 的流
                using (CryptoStream cs2 = new CryptoStream(System.IO.Stream.Null, ha, CryptoStreamMode.Write))
                {
                    BinaryWriter bw = new BinaryWriter(cs);
                    bw.Write(fileLength);
                    bw.Write(FC_TAG);
                    while ((readCount = inputStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        cs.Write(buffer, 0, readCount);
                        cs2.Write(buffer, 0, readCount);
                        writeCount += readCount;
                    }
                    cs2.Flush();
                    cs2.Close();

                    byte[] hash = ha.Hash;
                    cs.Write(hash, 0, hash.Length);
                    cs.Flush();
                    cs.Close();
                    inputStream.Flush();
                    inputStream.Close();
                }
            }
        }

        requestStream.Close();
        ftpRes = (FtpWebResponse)ftpReq.GetResponse();

        stream.Flush();
        stream.Close();
        fs.Close();
        if (ftpRes != null)
            ftpRes.Close();

        if (ffs != null)
            ffs.Close();

        if (requestStream != null)
            requestStream.Close();
    }

    /// <summary>
    /// 从FTP上下载文件
    /// </summary>
    /// <param name="ftpUser">用户名</param>
    /// <param name="ftpPassWord">密码</param>
    /// <param name="ftpPath">FTP文件完整路径</param>
    /// <param name="filePath">保存文件路径</param>
    /// <param name="password">密码</param>
    public static void downloadfile(string ftpUser, string ftpPassWord, string ftpPath, string filePath, string password)
    {
        Stream ftpStream = null;
        FileStream outputStream = null;
        FtpWebResponse response = null;
        StreamReader readStream = null;

        try
        {
            FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(ftpPath);

            //(System.Net.WebRequest.Create) 用"ftp://服务器和文件完整路径 
            request.Method = WebRequestMethods.Ftp.DownloadFile;//操作枚举 

            request.Credentials = new NetworkCredential(ftpUser, ftpPassWord);//连接访问密码 

            // The connection and the download start before the local file is created.
            response = (FtpWebResponse)request.GetResponse();
            ftpStream = response.GetResponseStream();

            Stream stream = ftpStream;
            // File.Create overwrites filePath; if decryption or a check fails, whatever was
            // written so far stays on disk.
            using (FileStream outputStreams = System.IO.File.Create(filePath))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int readCount = -1;
                int read = 0;
                int readFile = 0;

                //加密相关变量
                byte[] iv = new byte[16];
                // The IV and then the salt are read raw from the network stream, mirroring the
                // order uploadfile wrote them.
                stream.Read(iv, 0, 16);
                byte[] salt = new byte[16];
                stream.Read(salt, 0, 16);
                SymmetricAlgorithm sma = CreateRijndael(password, salt);
                sma.IV = iv;
                read = 32;

                //文件初始大小
                long fileLength = -1;

                //声明hash算法
                HashAlgorithm ha = SHA256.Create();

                //声明输入流
                using (CryptoStream cs = new CryptoStream(stream, sma.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    //用以计算 hash 的流
                    using (CryptoStream cs2 = new CryptoStream(System.IO.Stream.Null, ha, CryptoStreamMode.Write))
                    {
                        BinaryReader br = new BinaryReader(cs);
                        fileLength = br.ReadInt64();
                        ulong fileCheck = br.ReadUInt64();
                        if (FC_TAG != fileCheck)
                            throw new CryptoHelpException("文件被破坏");

                        // Splits the data into whole buffers plus a remainder; for example, 300000
                        // bytes gives numReads 2 and numRemain 37856.
                        long numReads = fileLength / (BUFFER_SIZE);
                        long numRemain = fileLength % (BUFFER_SIZE);

                        for (int i = 0; i < numReads; ++i)
                        {
                            readCount = cs.Read(buffer, 0, buffer.Length);
                            outputStreams.Write(buffer, 0, readCount);
                            cs2.Write(buffer, 0, readCount);
                            read += readCount;
                            readFile += readCount;
                        }

                        if (numRemain > 0)
                        {
                            // Reading only the remainder leaves the trailing hash unread in cs for
                            // the comparison below.
                            readCount = cs.Read(buffer, 0, (int)numRemain);
                            outputStreams.Write(buffer, 0, readCount);
                            cs2.Write(buffer, 0, readCount);
                            read += readCount;
                            readFile += readCount;
                        }

                        cs2.Flush();
                        cs2.Close();
                        outputStreams.Flush();
                        // The output is closed before the hash check, so a hash mismatch throws
                        // after the decrypted file is already complete on disk.
                        outputStreams.Close();

                        byte[] hash = ha.Hash;
                        // HashSize is in bits, so 256 / 8 = 32 bytes, the size of the hash
                        // appended on upload.
                        byte[] storedHash = new byte[ha.HashSize / 8];
                        readCount = cs.Read(storedHash, 0, storedHash.Length);
                        if (!CheckByteArrays(hash, storedHash))
                            throw new CryptoHelpException("文件被破坏");
                    }
                }

                // readFile counts the bytes actually written, and that count must equal the length
                // from the header.
                if (readFile != fileLength)
                    throw new CryptoHelpException("文件大小不匹配");
            }

            ftpStream.Flush();
            ftpStream.Close();
        }
        finally
        {
            // On an exception, the else branch closes the FTP stream if GetResponse got that far,
            // and the exception continues to the caller.
            if (readStream != null)
            {
                readStream.Close();
            }
            else
            {
                if (outputStream != null)
                {
                    outputStream.Close();
                }
                if (ftpStream != null)
                {
                    ftpStream.Close();
                }
            }
        }
    }

    /// <summary>
    /// 读取文件流
    /// </summary>
    /// <param name="fs">文件流</param>
    /// <returns>文件的字节数组</returns>
    public static byte[] getStreamBytes(Stream fs)
    {
        Stream inputStream = fs;
        long fileLength = fs.Length;
        int readCount;
        // The buffer is sized to the full stream length and filled by one Read call.
        byte[] buffer = new byte[fileLength];

        try
        {
            readCount = inputStream.Read(buffer, 0, buffer.Length);
            // The stream is closed here and again in finally, so it ends up closed on both success
            // and failure.
            inputStream.Close();
        }
        finally
        {
            if (inputStream != null)
            {
                inputStream.Close();
            }
        }
        return buffer;
    }
}
