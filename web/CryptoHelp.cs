/*
 * Encrypts streams into a self-checking container and moves them to FTP servers or a local path,
 * and decrypts and verifies such containers on the way back. Each encrypting method writes a
 * 16-byte IV and a 16-byte salt in clear. It then writes, through a Rijndael encryptor keyed by
 * CreateRijndael from the shared password and that salt, the 8-byte content length, the FC_TAG
 * marker, the content and its SHA-256 hash. The decrypting methods read the same fields in the
 * same order, reject a wrong tag, and compare a recomputed hash with the stored one through
 * CheckByteArrays. The other members read a stream into an array, or delete, size and copy FTP
 * files without any encryption.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Text; 
public class CryptoHelp      
    {   
        /// <summary>
        /// Set once when the type is initialised and used by every encrypt and decrypt call as the
        /// key-derivation password, so a container only decrypts with the same value that encrypted
        /// it.
        /// </summary>
        private static string password = LDBcon.crppwd;///加密密码   
        /// <summary>
        /// One generator shared by all calls behind GenerateRandomBytes, giving each encryption a
        /// fresh IV and salt.
        /// </summary>
        private static RandomNumberGenerator rand =new RNGCryptoServiceProvider();   
        ///<summary>   
        ///用于校验加密文件是否损坏的TAG标记   
        ///</summary>   
        private const UInt64 FC_TAG =0xFC010203040506CF;  
        //UInt64 is the type of a 64-bit unsigned integer。    
        private const int BUFFER_SIZE = 1024 * 128;//缓冲区大小   
        /// <summary>   
        /// 比较两个data数组，长度和每个位置的值都要相等   
        /// </summary>   
        /// <param name="b1"></param>   
        /// <param name="b2"></param>   
        /// <returns></returns>   
        private static bool CheckByteArrays(byte[] b1, byte[] b2)   
        {   
            // Unequal lengths fail at once; otherwise the loop returns false at the first
            // differing byte and true only when all positions match, e.g. two 32-byte hashes
            // differing only in the last byte return false on the 32nd comparison.
            if (b1.Length == b2.Length)   
            {   
                for (int i = 0; i < b1.Length; ++i)   
                {   
                    if (b1[i] != b2[i])   
                    {   
                        return false;   
                    }   
                }   
                return true;   
            }   
            else   
            {   
                return false;   
            }   
        }   
       
       
        /// <summary>   
        /// 生成密钥和IV向量   
        /// </summary>   
        /// <param name="password"></param>   
        /// <param name="salt"></param>   
        /// <returns></returns>   
        private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)   
        {   
            // Derives the key with SHA-256 over the password and salt for 1000 iterations; because
            // each container gets a random salt, the same password yields a different key per
            // container.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);   
            // The IV is left unset here; every caller assigns a random or stored 16-byte IV,
            // matching the default 16-byte Rijndael block, before creating an encryptor or
            // decryptor.
            SymmetricAlgorithm sma = Rijndael.Create();   
                       
            // KeySize is set before Key so that the 32 bytes from GetBytes(256 / 8) are taken as a
            // 256-bit key.
            sma.KeySize = 256;   
            sma.Key = pdb.GetBytes(256 / 8);   
            // PKCS7 pads the encrypted section to a 16-byte boundary: e.g. 8 + 8 + 1000 + 32 =
            // 1048 plaintext bytes become 1056 ciphertext bytes, 1088 with the clear header, and
            // the decryptor removes the padding again.
            sma.Padding = PaddingMode.PKCS7;   
            return sma;   
        }   
       
        /// <summary>   
        /// 生成随机字节序列   
        /// </summary>   
        /// <param name="count">字节长度</param>   
        /// <returns></returns>   
        private static byte[] GenerateRandomBytes(int count)   
        {   
            // Fills a new array of the requested length from the shared generator; the callers ask
            // for 16 bytes for the IV and 16 for the salt.
            byte[] bytes = new byte[count];   
            rand.GetBytes(bytes);   
            return bytes;   
        }  
        #region FTP文件传输  
        /// <summary>   
        /// 上传文件,加密上传   
        /// </summary>   
        /// <param name="ftpPath">ftp上的文件</param>   
        /// <param name="fs">需要上传的文件流</param>   
        public static void uploadfile(string  ftpPath,System.IO.Stream fs)
        {   
            //初始化   
            System.IO.Stream reqStream = null;   
            System.IO.FileStream fstr = null;   
            FtpWebResponse response = null;   
            
            // Credentials come from sysftp.getFtpUserPwd here, while uploadfile2 and the download
            // methods take them from the caller.
            string ftpUser = sysftp.getFtpUserPwd("ftplogin");
            string ftpPass = sysftp.getFtpUserPwd("ftppwd");   
           
            Uri uri = new Uri(ftpPath);   
            FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);   
            reqFTP.Method = WebRequestMethods.Ftp.UploadFile;//设置请求为文件上传   
            reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPass);   
             
            // Everything written to the request stream, clear header and ciphertext alike, becomes
            // the remote file.
            reqStream = reqFTP.GetRequestStream();   
           
            Stream outStream = reqStream;   
           
            // The using disposes the caller's stream when the copy ends, so the caller must not
            // use it afterwards.
            using (Stream fr = fs)   
            {   
                // Taken before reading, so the stream must support Length; the decrypting methods
                // rely on this value to know how many content bytes come before the hash.
                long fileLength = fr.Length;   
                byte[] buffer = new byte[BUFFER_SIZE];   
                int bytesRead = -1;   
                int totalRead = 0;
                #region 加密前生成随机写入文件  
                // IV and salt go out in clear before the CryptoStream wraps outStream, because the
                // reader needs both to rebuild the key and decryptor before it can decrypt
                // anything.
                byte[] baseVector = GenerateRandomBytes(16);   
                byte[] salt = GenerateRandomBytes(16);   
                SymmetricAlgorithm sma = CreateRijndael(password, salt);   
                sma.IV = baseVector;   
                outStream.Write(baseVector, 0, baseVector.Length);   
                outStream.Write(salt, 0, salt.Length);   
                #endregion
                // The digest is computed by writing the same plaintext chunks into a CryptoStream
                // over Stream.Null, so only the hash is kept and no second copy of the data is
                // buffered.
                HashAlgorithm hasher = SHA256.Create();
                using (CryptoStream cse = new CryptoStream(outStream, sma.CreateEncryptor(), CryptoStreamMode.Write))
                using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    // BinaryWriter emits the long length and the ulong tag as 8 little-endian
                    // bytes each, matching ReadInt64 and ReadUInt64 on the decrypting side.
                    BinaryWriter br = new BinaryWriter(cse);
                    br.Write(fileLength);//把文件长度加密写入文件   
                    br.Write(FC_TAG);//把文件标识符加密写入文件   
                    // Copies until Read returns 0; each chunk goes to both the encryptor and the
                    // hasher, so the stored hash covers exactly the encrypted content.
                    while ((bytesRead = fr.Read(buffer, 0, buffer.Length)) != 0)   
                    {                  
                        cse.Write(buffer, 0, bytesRead);//写入到加密文件流中写入：加密文件流   
                        csSha256.Write(buffer, 0, bytesRead);//写入文件流中 写入 文件流   
                        totalRead += bytesRead;                    
                    }                  
                    // Closing the hash stream finalises the SHA-256 computation; hasher.Hash is
                    // only available after that, so this must come before reading it.
                    csSha256.Flush();   
                    csSha256.Close();   
                    byte[] hash = hasher.Hash;//写入SHA256哈希值   
                    // The 32-byte hash sits inside the encrypted section right after the content,
                    // where the decrypting methods look for it once they have read fileLength
                    // content bytes.
                    cse.Write(hash, 0, hash.Length);//加密哈希值写入   
                    cse.Flush();   
                    // Closing the CryptoStream writes the final padded block and also closes
                    // outStream, which is the FTP request stream.
                    cse.Close();   
                    fr.Flush();   
                    fr.Close();   
                }
            }   
            reqStream.Close();
           
            // Called after the request stream is closed, GetResponse waits for the server to
            // finish the transfer; FTP errors surface here as a WebException.
            response = (FtpWebResponse)reqFTP.GetResponse();   
            outStream.Flush();   
            outStream.Close();   
            if (response != null)   
                response.Close();   
            if (fstr != null)   
                fstr.Close();   
            if (reqStream != null)   
                reqStream.Close();   
        }  
        /// <summary>
        /// 客户端下载   
        /// </summary>
        /// <param name="ftpUser"></param>
        /// <param name="ftpPassWord"></param>
        /// <param name="ftpPath"></param>
        /// <returns></returns>
        public static byte[] Clientdownloadfile(string ftpUser, string ftpPassWord, string ftpPath) 
        {
            System.IO.Stream responseStream = null;   
            System.IO.FileStream fs = null;   
            System.IO.StreamReader reader = null;   
            // Downloads with caller-supplied credentials and decrypts the whole container into
            // memory, returning only the content bytes.
            FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpPath);   
            reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;            
            reqFTP.Credentials = new NetworkCredential (ftpUser, ftpPassWord);
            
            FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();   
            responseStream = response.GetResponseStream();
            Stream inputStream = responseStream;
            long fileLength = -1;
            byte[] retFile = null;
            byte[] baseVector = new byte[16];
            // The first 32 bytes are the clear IV and salt, read in the order the upload methods
            // wrote them and before the decrypting CryptoStream is built.
            inputStream.Read(baseVector, 0, 16);


            byte[] salt = new byte[16];
            inputStream.Read(salt, 0, 16);


            // Recreating the key from the stored salt and the shared password gives the key the
            // encryptor used; the IV comes from the stream.
            SymmetricAlgorithm sma = CreateRijndael(password, salt);
            sma.IV = baseVector;
            #region 获取hash算法
            HashAlgorithm hasher = SHA256.Create();
            #endregion
            using (CryptoStream cse = new CryptoStream(inputStream,sma.CreateDecryptor(),CryptoStreamMode.Read))
            using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
            {
                BinaryReader br = new BinaryReader(cse);
                // Length and tag are the first 16 decrypted bytes; a wrong tag throws before the
                // content array is allocated.
                fileLength = br.ReadInt64();//得到被加密的文件长度        
                UInt64 fileTag = br.ReadUInt64();//文件加密标识  
                if (fileTag != FC_TAG)
                {
                    throw new CryptoHelpException("文件被破坏");
                }
                // The content is held in one array sized by the stored length, e.g. a 1000-byte
                // file allocates 1000 bytes; Convert.ToInt32 turns the length into the int count
                // that Read takes.
                retFile = new byte[fileLength];
                cse.Read(retFile, 0, Convert.ToInt32(retFile.Length));
                // The decrypted content is hashed here, and the next 32 decrypted bytes are read
                // as the stored hash, which lines up only because exactly fileLength bytes were
                // requested first.
                csSha256.Write(retFile, 0, retFile.Length);
                csSha256.Flush();
                csSha256.Close();
                byte[] hash = hasher.Hash;
                
                //读出文件中的哈希值
                byte[] fileHash = new byte[hasher.HashSize / 8];
                cse.Read(fileHash, 0, fileHash.Length);
                // A mismatch throws CryptoHelpException, so a returned array has passed both the
                // tag check and the hash check.
                if (!CheckByteArrays(hash, fileHash))
                {
                    throw new CryptoHelpException("文件被破坏");
                }
            }
            inputStream.Flush();  
            inputStream.Close();

            if (reader != null)
            {     
                reader.Close();
            }
            else
            {

                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }               
            }
            return retFile;
        } 

        /// <summary>
        /// Allocates an array of the stream's Length, fills it with one Read call and closes the
        /// stream in the finally; an exception from Read is ignored and the array is returned
        /// anyway.
        /// </summary>
        public static byte[] getStreamBytes(Stream fs)  
        {
             Stream reqStream = fs;   
           
            long fileLength = 0;
            fileLength = fs.Length;
            byte[] retFile = new byte[fileLength];

            try
            {
                reqStream.Read(retFile, 0, retFile.Length);
            }
            catch
            {
            }
            finally
            {
                reqStream.Close();
                reqStream = null;
            }
            return retFile;
           
        }




        public static void uploadfileToWww(string toServerPath, Stream fs)
        {   
            // Writes the same container as uploadfile to a local file; File.Create replaces any
            // existing file at toServerPath.
            System.IO.Stream localFsRe = System.IO.File.Create(toServerPath);
            using (Stream fr = fs)
            {
                long fileLength = fr.Length;
                byte[] buffer = new byte[BUFFER_SIZE];
                int bytesRead = -1;
                int totalRead = 0;
                #region 加密前生成随机写入文件  
                byte[] baseVector = GenerateRandomBytes(16);
                byte[] salt = GenerateRandomBytes(16);
                SymmetricAlgorithm sma = CreateRijndael(password, salt);
                sma.IV = baseVector;
                localFsRe.Write(baseVector, 0, baseVector.Length);
                localFsRe.Write(salt, 0, salt.Length);
                #endregion
                HashAlgorithm hasher = SHA256.Create();
                // Closing cse below also closes localFsRe, which is how the local file handle is
                // released.
                using (CryptoStream cse = new CryptoStream(localFsRe, sma.CreateEncryptor(), CryptoStreamMode.Write))
                using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    BinaryWriter br = new BinaryWriter(cse);
                    br.Write(fileLength);//把文件长度加密写入文件   
                    br.Write(FC_TAG);//把文件标识符加密写入文件   
                    while ((bytesRead = fr.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        cse.Write(buffer, 0, bytesRead);//写入到加密文件流中写入：加密文件流   
                        csSha256.Write(buffer, 0, bytesRead);//写入文件流中 写入 文件流   
                        totalRead += bytesRead;
                    }
                    csSha256.Flush();
                    csSha256.Close();
                    byte[] hash = hasher.Hash;//写入SHA256哈希值   
                    cse.Write(hash, 0, hash.Length);//加密哈希值写入   
                    cse.Flush();
                    cse.Close();
                    fr.Flush();
                    fr.Close();
                    fs.Close();
                }
            }          
        }



        /// <summary>   
        /// 上传文件到FTP服务器.   
        /// </summary>   
        /// <param name="ftpPath">FTP</param>   
        /// <param name="fstr">目的文件</param>   
        public static void uploadfile2(string ftpUser, string ftpPassWord, string ftpPath, System.IO.FileStream fstr)
        { 
            // Same container as uploadfile but with caller credentials and a FileStream; the
            // finally closes the response and the request stream even when encryption or the
            // transfer throws.
            System.IO.Stream reqStream = null;   
            System.IO.FileStream fs = null;   
            FtpWebResponse response = null;   
            try  
            {
                Uri uri = new Uri(ftpPath);
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);
                reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
                reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
                reqStream = reqFTP.GetRequestStream();
                Stream outStream = reqStream;
                // The using disposes the caller's FileStream when done.
                using (FileStream fr = fstr)
                {
                    long fileLength = fr.Length;
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int bytesRead = -1;
                    int totalRead = 0;

                    #region 加密前生成随机写入文件
                    byte[] baseVector = GenerateRandomBytes(16);
                    byte[] salt = GenerateRandomBytes(16);
                    SymmetricAlgorithm sma = CreateRijndael(password, salt);
                    sma.IV = baseVector;
                    outStream.Write(baseVector, 0, baseVector.Length);
                    outStream.Write(salt, 0, salt.Length);
                    #endregion

                    #region 获取哈希算法
                    HashAlgorithm hasher = SHA256.Create();
                    #endregion
                    using (CryptoStream cse = new CryptoStream(outStream, sma.CreateEncryptor(), CryptoStreamMode.Write))
                    using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                    {
                        #region 建立二进制流读写对象   
                        BinaryWriter bw = new BinaryWriter(cse);
                        #endregion  

                        // Length and then tag, 16 bytes in total, must precede the content because
                        // the decrypting methods read them in exactly this order.
                        bw.Write(fileLength);//把文件长度加密写入文件
                        bw.Write(FC_TAG);//把文件标识符加密写入文件
                        while ((bytesRead = fr.Read(buffer, 0, buffer.Length)) != 0)
                        {

                            cse.Write(buffer, 0, bytesRead);//写入到加密文件流中写入：加密文件流
                            csSha256.Write(buffer, 0, bytesRead);//写入文件流中 写入 文件流
                            totalRead += bytesRead;
                        }
                        csSha256.Flush();
                        csSha256.Close();
                        byte[] hash = hasher.Hash;//写入SHA256哈希值
                        cse.Write(hash, 0, hash.Length);//加密哈希值写入
                        cse.Flush();
                        cse.Close();
                    }
                }                   
                reqStream.Close();   
                // GetResponse after closing the request stream waits for the server to confirm the
                // upload.
                response = (FtpWebResponse)reqFTP.GetResponse();   
                outStream.Flush();   
                outStream.Close(); 
            }
            finally  
            {
                if (response != null)   
                    response.Close();   
                if (fs != null)   
                    fs.Close();   
                if (reqStream != null)   
                    reqStream.Close();   
            }

        }  


        /// <summary>   
        /// 删除文件   
        /// </summary>   
        ///要删除的文件路径及名称   
        public static void deleteFtpFile(string fpath)
        {   
            // Any failure, including a bad URI, a rejected login or a missing file, is swallowed,
            // so the caller cannot tell whether the file was removed; deleteFtpFile_return reports
            // it instead.
            try  
            { 
               string ftpUser = sysftp.getFtpUserPwd("ftplogin");
               string ftpPass = sysftp.getFtpUserPwd("ftppwd");   
               Uri uri = new Uri(fpath);   
               FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);   
               reqFTP.Method = WebRequestMethods.Ftp.DeleteFile;   
               reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPass);   
               FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();   
               response.Close();
           }   
            catch {}      

        }
        /// <summary>   
        /// 删除文件   
        /// </summary>   
        ///要删除的文件路径及名称   
        public static bool deleteFtpFile_return(string fpath)
        {
            // Returns false on any exception, from the credential lookup, URI parsing or the
            // server's reply, and true once the delete response has arrived.
            try
            {
                string ftpUser = sysftp.getFtpUserPwd("ftplogin");
                string ftpPass = sysftp.getFtpUserPwd("ftppwd");
                Uri uri = new Uri(fpath);
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(uri);
                reqFTP.Method = WebRequestMethods.Ftp.DeleteFile;
                reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPass);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

    
        /// <summary>   
        /// 下载文件,这是下载网络文件库中文件   
        /// </summary>   
        /// <param name="ftpPath">ftp上文件</param>   
        /// <param name="filePath">下载文件存放路径和名称</param>   
        public static void downloadfile(string ftpUser, string ftpPassWord, string ftpPath, string filePath) 
        {   
            //初始化   
            System.IO.Stream responseStream = null;   
            System.IO.FileStream fs = null;   
            System.IO.StreamReader reader = null;   
            try  
            {
                // Decrypts an FTP container into a local file at filePath, streaming in
                // BUFFER_SIZE chunks instead of holding the content in memory.
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpPath);
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                responseStream = response.GetResponseStream();
                Stream inputStream = responseStream;
                long fileLength = -1;
                // File.Create truncates or creates the target before anything has been verified.
                fs = System.IO.File.Create(filePath);
                byte[] buffer = new byte[BUFFER_SIZE];
                int bytesRead = -1;
                int totalRead = 0;
                int _totalRead = 0;
                byte[] baseVector = new byte[16];
                inputStream.Read(baseVector, 0, 16);



                byte[] salt = new byte[16];
                inputStream.Read(salt, 0, 16);


                SymmetricAlgorithm sma = CreateRijndael(password, salt);
                sma.IV = baseVector;
                totalRead = 32;
                #region 获取hash算法
                HashAlgorithm hasher = SHA256.Create();
                #endregion
                using (CryptoStream cse =new CryptoStream(inputStream, sma.CreateDecryptor(), CryptoStreamMode.Read))
                using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    BinaryReader br = new BinaryReader(cse);
                    fileLength = br.ReadInt64();//得到被加密的文件长度          
                    UInt64 fileTag = br.ReadUInt64();//文件加密标识   
                    if (fileTag != FC_TAG)
                    {
                        throw new CryptoHelpException("文件被破坏");
                    }
                    else
                    {
                        // The content length is split into full buffers plus a remainder so no
                        // read runs past the content into the hash: e.g. fileLength 300000 gives c
                        // = 2 reads of 131072 and result = 37856, 300000 bytes in all.
                        long c = fileLength / BUFFER_SIZE;
                        long result = fileLength % BUFFER_SIZE;
                        for (int i = 0; i < c; i++)
                        {

                            bytesRead = cse.Read(buffer, 0, buffer.Length);
                            fs.Write(buffer, 0, bytesRead);
                            csSha256.Write(buffer, 0, bytesRead);
                            totalRead += bytesRead;
                            _totalRead += bytesRead;
                        }
                        if (result > 0)
                        {
                            // Convert.ToInt32 is valid here because result is always below
                            // BUFFER_SIZE.
                            bytesRead = cse.Read(buffer, 0, Convert.ToInt32(result));
                            fs.Write(buffer, 0, bytesRead);
                            csSha256.Write(buffer, 0, bytesRead);
                            totalRead += bytesRead;
                            _totalRead += bytesRead;
                        }
                    }
                    csSha256.Flush();
                    csSha256.Close();
                    // The output file is closed before the hash check so that File.Delete below
                    // can remove it when the hashes differ.
                    fs.Flush();
                    fs.Close();
                    byte[] hash = hasher.Hash;//读出哈希值
                    byte[] fileHash = new byte[hasher.HashSize / 8];//读出文件中的哈希值
                    // After exactly fileLength content bytes, the next 32 decrypted bytes are the
                    // hash the uploader stored.
                    bytesRead = cse.Read(fileHash, 0, fileHash.Length);
                    if (!CheckByteArrays(hash, fileHash))
                    {
                        System.IO.File.Delete(filePath);
                        throw new CryptoHelpException("文件被破坏");
                    }
                }
                // _totalRead counts only content bytes, while totalRead starts at 32 for the clear
                // header; unlike a hash mismatch, a size mismatch throws without deleting the
                // written file.
                if (_totalRead != fileLength)
                {
                    throw new CryptoHelpException("文件大小不匹配");
                }
            inputStream.Flush();  
            inputStream.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                else
                {

                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }      
            }
        }   
        /// <summary>   
        /// 下载文件,这是下载网络文件库中文件   
        /// </summary>   
        /// <param name="ftpPath">ftp上文件</param>   
        /// <param name="filePath">下载文件存放路径和名称</param>   
        public static void downloadToWww(string ftpUser, string ftpPassWord, string ftpPath, string filePath)
        {
            //初始化   
            System.IO.Stream responseStream = null;
            System.IO.FileStream fs = null;
            System.IO.StreamReader reader = null;

            // Same decryption and checks as downloadfile, but the output file is handled by a
            // using block instead of a try/finally.
            FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpPath);
            reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
            reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
                
            FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
            responseStream = response.GetResponseStream();

            Stream inputStream = responseStream;
            long fileLength = -1;
            using (fs = System.IO.File.Create(filePath))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int bytesRead = -1;
                int totalRead = 0;
                int _totalRead = 0;
                byte[] baseVector = new byte[16];
                inputStream.Read(baseVector, 0, 16);

                byte[] salt = new byte[16];
                inputStream.Read(salt, 0, 16);
                SymmetricAlgorithm sma = CreateRijndael(password, salt);
                sma.IV = baseVector;
                totalRead = 32;
                #region 获取hash算法
                HashAlgorithm hasher = SHA256.Create();
                #endregion
                using (CryptoStream cse = new CryptoStream(inputStream, sma.CreateDecryptor(), CryptoStreamMode.Read))
                using (CryptoStream csSha256 = new CryptoStream(Stream.Null, hasher, CryptoStreamMode.Write))
                {
                    BinaryReader br = new BinaryReader(cse);
                    fileLength = br.ReadInt64();//得到被加密的文件长度        
                    UInt64 fileTag = br.ReadUInt64();//文件加密标识   
                    if (fileTag != FC_TAG)
                    {
                        throw new CryptoHelpException("文件被破坏");
                    }
                    else
                    {

                        // Same chunking as downloadfile: e.g. fileLength 131072 gives c = 1 and
                        // result = 0, so the remainder read is skipped.
                        long c = fileLength / BUFFER_SIZE;
                        long result = fileLength % BUFFER_SIZE;
                        for (int i = 0; i < c; i++)
                        {

                            bytesRead = cse.Read(buffer, 0, buffer.Length);
                            fs.Write(buffer, 0, bytesRead);
                            csSha256.Write(buffer, 0, bytesRead);
                            totalRead += bytesRead;
                            _totalRead += bytesRead;
                        }
                        if (result > 0)
                        {
                            bytesRead = cse.Read(buffer, 0, Convert.ToInt32(result));
                            fs.Write(buffer, 0, bytesRead);
                            csSha256.Write(buffer, 0, bytesRead);
                            totalRead += bytesRead;
                            _totalRead += bytesRead;
                        }
                    }
                    csSha256.Flush();
                    csSha256.Close();
                    fs.Flush();
                    // Closed before the hash check so File.Delete can remove it on a mismatch.
                    fs.Close();
                    byte[] hash = hasher.Hash;//读出哈希值
                    byte[] fileHash = new byte[hasher.HashSize / 8];//读出文件中的哈希值
                    bytesRead = cse.Read(fileHash, 0, fileHash.Length);
                    if (!CheckByteArrays(hash, fileHash))
                    {
                        System.IO.File.Delete(filePath);
                        throw new CryptoHelpException("文件被破坏");
                    }
                }
                if (_totalRead != fileLength)
                {
                    throw new CryptoHelpException("文件大小不匹配");
                }
            }
            inputStream.Flush();
            inputStream.Close();
            if (reader != null)
            {
                reader.Close();
            }
            else
            {

                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }   
        /// <summary> 
        /// 直接跨服务器复制文件 
        /// </summary> 
        /// <param name="ftpPath">源文件</param> 
        /// <param name="ftpPath2">目的文件</param> 
        public static void PfileCrate(string ftpUser, string ftpPassWord, string ftpPath, string ftpUser2, string ftpPassWord2, string ftpPath2)
        { 
            // Copies a file between two FTP locations, each with its own credentials, by piping
            // the download stream into the upload stream; the bytes pass through unchanged, with
            // no encryption or decryption.
            System.IO.Stream responseStream = null;   
            System.IO.FileStream fs = null;
            System.IO.Stream reqStream = null;
            try  
            {
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpPath);
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                responseStream = response.GetResponseStream();

                Uri uri = new Uri(ftpPath2);
                FtpWebRequest reqFTP2 = (FtpWebRequest)FtpWebRequest.Create(uri);
                reqFTP2.Method = WebRequestMethods.Ftp.UploadFile;
                reqFTP2.Credentials = new NetworkCredential(ftpUser2, ftpPassWord2);
                reqStream = reqFTP2.GetRequestStream(); 




                // A 2048-byte buffer is refilled until Read returns 0, the end of the download,
                // and each chunk is written before the next read.
                int bufferLength = 2048;
                int bytesRead;
                byte[] buffer = new byte[bufferLength];
                bytesRead = responseStream.Read(buffer, 0, bufferLength);
                while (bytesRead > 0)
                {
                    reqStream.Write(buffer, 0, bytesRead);
                    bytesRead = responseStream.Read(buffer, 0, bufferLength);
                }

                reqStream.Close();              
                    
                              
            }
            finally  
            {
                if (responseStream != null)   
                {   
                    responseStream.Close();   
                }   
                if (fs != null)   
                {   
                    fs.Close();   
                }  
                if (reqStream != null)   
                {   
                    reqStream.Close();   
                }  
            }
        }


        /// <summary> 
        /// 获取指定文件大小 
        /// </summary> 
        /// <param name="ftpUser">用户名</param> 
        /// <param name="ftpPassWord">密码</param> 
        /// <param name="ftpPath">文件路径和文件名</param> 
        /// <returns></returns> 
        public static long getFtpFileLength(string ftpUser, string ftpPassWord, string ftpPath)
        {
            // Asks the server for the size with the GetFileSize method and returns the response's
            // ContentLength; any exception leaves the result at 0, so 0 also stands for failure.
            long contentLen = 0; 
            try
            {
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(ftpPath);
                reqFTP.Method = WebRequestMethods.Ftp.GetFileSize;
                reqFTP.Credentials = new NetworkCredential(ftpUser, ftpPassWord);
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                contentLen = response.ContentLength;
                response.Close();
            }
            catch
            {
            }
            return contentLen;
} 
#endregion  

}
