using System;
using System.Text;

public static class MD5
{
    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text, e.g. "abc" gives "900150983cd24fb0d6963f7d28e17f72".
    /// </summary>
    public static string CalculateMD5Hash(string input)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexStringLower(hash);
    }
}
