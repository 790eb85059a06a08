/*
 * Exception type that only forwards a message to ApplicationException.
 */
using System;
using System.Security.Cryptography;
public class CryptoHelpException : ApplicationException
{
    public CryptoHelpException(String msg)
        : base(msg)
    {
    }
}
