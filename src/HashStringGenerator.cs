/*
 * Hashes the text's UTF-8 bytes with MD5 and writes each of the 16 digest bytes as two lowercase
 * hex digits, giving a 32-character string.
 */
using System.Security.Cryptography;
using System.Text;

public static class HashStringGenerator
{
    /// <summary>
    /// MD5 of the UTF-8 text as lowercase hex.
    /// </summary>
    public static string GenerateMd5Hash(string text)
    {
        StringBuilder hash = new StringBuilder();

        using (MD5 md5 = MD5.Create())
        {
            foreach (byte hashByte in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
            {
                hash.Append(hashByte.ToString("x2"));
            }
        }

        return hash.ToString();
    }
}
