using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class DES
{
    /// <summary>
    /// Invalid base64 throws here, because decoding happens outside the try. Any decryption
    /// failure, such as a wrong key or bad padding, returns an empty string instead.
    /// </summary>
    public static string DecryptFromBase64(string base64, string key)
    {
        byte[] encryptedFromBase64 = System.Convert.FromBase64String(base64);
        byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes(key);
        try
        {
            return Decrypt(encryptedFromBase64, passwordBytes);
        }
        catch
        {
            return string.Empty;
        }
    }

    public static string Decrypt(byte[] encryptedMessageBytes, byte[] passwordBytes)
    {
        var des = new DESCryptoServiceProvider();
        // The key bytes serve as both key and IV. DES requires exactly 8 bytes, so the key string
        // must be 8 ASCII characters or this throws.
        var transform = des.CreateDecryptor(passwordBytes, passwordBytes);
        var mode = CryptoStreamMode.Write;

        //Write the decrypted text to a memory stream
        var memStream = new MemoryStream();
        var decryptedStream = new CryptoStream(memStream, transform, mode);

        decryptedStream.Write(encryptedMessageBytes, 0, encryptedMessageBytes.Length);
        // FlushFinalBlock processes the last block and checks and strips its padding. Without it
        // the final plaintext bytes are lost, and bad padding throws here.
        decryptedStream.FlushFinalBlock();

        byte[] plainBytes = new byte[memStream.Length];

        // Writing left the position at the end, so rewind before reading the result back.
        memStream.Position = 0;
        memStream.Read(plainBytes, 0, plainBytes.Length);

        //Setup a string to take the decrypted info out of the memory stream
        //Return the decrypted value

        return System.Text.Encoding.UTF8.GetString(plainBytes);
    }

    public static string EncryptToBase64(string message, string key)
    {
        byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(message);
        byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes(key);
        //Encrypt the byte arrays with the password key information
        byte[] encryptedBytes = Encrypt(messageBytes, passwordBytes);
        //Convert the encrypted message to a Base 64 string
        return System.Convert.ToBase64String(encryptedBytes);
    }

    /// <summary>
    /// A key of the wrong length throws from CreateEncryptor, and nothing here catches it.
    /// </summary>
    public static byte[] Encrypt(byte[] messageBytes, byte[] passwordBytes)
    {
        //DES does the encrypting and decrypting, pass it the key information 
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        //Transform the arrays using an algorithm
        var transform = des.CreateEncryptor(passwordBytes, passwordBytes);

        var mode = CryptoStreamMode.Write;

        //Write the encrypted text to a memory stream
        var memStream = new MemoryStream();
        var decryptedStream = new CryptoStream(memStream, transform, mode);
        decryptedStream.Write(messageBytes, 0, messageBytes.Length);
        // Padding always adds at least one byte, rounding up to whole 8-byte blocks: 10 bytes
        // become 16, 16 become 24.
        decryptedStream.FlushFinalBlock();

        byte[] encryptedBytes = new byte[memStream.Length];

        memStream.Position = 0;
        memStream.Read(encryptedBytes, 0, encryptedBytes.Length);

        return encryptedBytes;
    }
}
