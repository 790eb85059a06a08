/*
 * Encrypts and decrypts strings with DES, keyed by the first eight characters of the key, with
 * UTF-8 for text and Base64 for cipher text. Both directions use the static Keys array as the IV,
 * so decryption needs the same key and that same array. Encryption rethrows failures, while
 * decryption returns its input unchanged on any failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class DESHelper
{
    /// <summary> 
    /// 加密数据 
    /// </summary> 
    /// <param name="encryptString">待加密字符串</param> 
    /// <param name="encryptKey">加密密钥,要求为8位</param> 
    /// <returns>返回加密后的字符串，失败时抛出异常</returns> 
    public static string EncryptDES(string encryptString, string encryptKey)
    {
        try
        {
            // DES needs a 64-bit key, so the eight characters must encode to eight UTF-8 bytes; a
            // key shorter than eight characters makes Substring throw.
            byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block; without it the cipher text would be
            // cut short.
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }
        catch
        {
            throw;
        }
    }

    /// <summary> 
    /// 解密数据 
    /// </summary> 
    /// <param name="decryptString">待解密的字符串</param> 
    /// <param name="decryptKey">解密密钥,要求为8位,和加密密钥相同</param> 
    /// <returns>解密成功返回解密后的字符串，失败返源串</returns> 
    public static string DecryptDES(string decryptString, string decryptKey)
    {
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(mStream.ToArray());
        }
        catch
        {
            // A wrong key, bad padding or non-Base64 text all return the input, so callers cannot
            // tell a failed decryption from text that was never encrypted.
            return decryptString;
        }
    }
    /// <summary>
    /// Used as the IV by both methods; changing it makes existing cipher text undecryptable.
    /// </summary>
    static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
}
