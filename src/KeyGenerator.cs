using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public static class KeyGenerator
{
    public static byte[] GenerateKey(string password)
    {
        using (var sha256 = SHA256.Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(password);
            byte[] hash = sha256.ComputeHash(data);
            byte[] key = new byte[16];
            Array.Copy(hash, key, 16);
            return key;
        }
    }

    public static string GetMD5Checksum(string filename)
    {
        using (var md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filename))
            {
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
