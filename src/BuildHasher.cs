using System;
using System.IO;
using System.Security.Cryptography;

public static class BuildHasher
{
    public static string HashFile(string path)
    {
        using (var file = File.OpenRead(path))
            return Convert.ToHexString(MD5.HashData(file));
    }
}
