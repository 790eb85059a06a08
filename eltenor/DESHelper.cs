/*
 * Encrypts text with DES into Base64 and decrypts such Base64 back into text. Both directions take
 * the key from the first eight characters of a caller-supplied string, encoded as UTF-8, and share
 * one static IV. Encryption passes every failure on to the caller. Decryption catches every
 * failure and returns its input unchanged, so a caller cannot tell a failed decrypt from a
 * plaintext that was passed in.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Crypto 操作相关异常类
/// </summary>
public class CryptoHelpException:ApplicationException
{
    public  CryptoHelpException(string msg)
        :base(msg)
    {
    }


}


/// <summary>
/// Crypto操作类，提供Crypto相关的加解密功能
/// </summary>
public class DESHelper
{
    #region DES加密字符串
    /// <summary>
    /// DES加密字符串
    /// </summary>
    /// <param name="encryptString">待加密的字符串</param>
    /// <param name="encryptKey">加密密钥,要求为8位</param>
    /// <returns>返回加密后的字符串，失败时抛出异常</returns>
    private static  byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// Substring(0, 8) throws ArgumentOutOfRangeException for keys under eight characters. Eight
    /// characters that encode to more than eight UTF-8 bytes give a key of the wrong length for
    /// DES, and CreateEncryptor then fails. Both failures reach the caller.
    /// </summary>
    public static string EncryptDES(string encryptString, string encryptKey)
    {
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock pads and writes the last block; without it the final block would be
            // missing from the memory stream. Example: a 5-byte input becomes one padded 8-byte
            // block, which is 12 Base64 characters.
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }
        catch
        {
            throw;
        }
    }
    #endregion

    #region DES解密字符串
    /// <summary>
    /// DES解密字符串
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
            // The input must be Base64 of ciphertext made with the same key and IV. Bad Base64, a
            // wrong key or a padding mismatch throws and ends in the catch below.
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(mStream.ToArray());
        }
        catch (Exception)
        {
            // Because the input comes back unchanged, a string that was never encrypted passes
            // straight through.
            return decryptString;
        }
    }
    #endregion


}
