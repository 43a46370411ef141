// Stand-in for the game's CDN and web site. Arguments: the game folder (the build's files), the site folder, a port.
// Serves, for whatever build the launcher asks, the hash list of the game folder (signed) and its files gzip-compressed,
// and any other path from the site folder. Point the launcher at it with http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading;
using ICSharpCode.SharpZipLib.BZip2;

public static class Cdn
{
    // The private half of the key that BuildEncryption holds.
    const string PrivateKey = @"-----BEGIN PRIVATE KEY-----
MIIEvwIBADANBgkqhkiG9w0BAQEFAASCBKkwggSlAgEAAoIBAQDpdOsYQ+IMwkse
IPBy0pPVnTf2wHqmLEUtp7XF8Lx5MtxJ4df58cYhbCKUhFCrKyLp43MGONxPt8Bm
EyBUngQzoymfMfhR3Zk/hw58wqzhfe5/k08QAfRODytEpsto3tg6qyERy5+QcCb9
3Qalc6GgaHDhlp0WjdvrLuZzUhuTv4bbk2YICX/zrz3zMM2MYcYWxHKnr15W6DNZ
tzEwn8qNWQ7QTnfTEJ17Ty6askHRv9yDVv/WwBARtet4B+l+do69QR8Q8XEZqaez
TBFDe5CjuVwykMt9L4JDlvgCV6z4qfNsz0E6AC3Q1Z3Lsfo0Z8Ma7FTzPn6eW8oe
xPRFJqrDAgMBAAECggEAKSPWbg9AXZk7nZKWbNWZAbLT8uLWekQg6Lu+N6SFwiHp
Wge3hK9LiAZDTcLHaHKQk4Dmezk38cBi4loKf37dJLBjHE+0/9A6Oky1i9zOlGoZ
xleSPjLp93uK121BOTjUB/qyOC2W7+AjrubtTejDmb3t7oMZKalUEOzR5Y6Zl355
rKXJWb4ZTcUG+IG4bwhdoa4kpd2gABixXj6DVe7zOHnpFcNMGs80k+NA1RdhEpVu
D33ioc7rIEfcpDiiXLrRy5f940YFo1Ud5w57ZG/hjEpjOGNzMYt+sx/15u9KK6uC
8s/s9bvvLNQkAoHz7e85/GQ4G3d21+lW1mSdWC7gIQKBgQD+mXN+orObwyyi1jbR
1nWV88ll54QsbtvWmjMqO4hagws0PNW98w+pIZTmHOWwZcN5vS7bZOQ+e+f/aLcz
LIwyuigWNXJgDBUYJ98Ae5s721bB72/v8ZYWH3ZsnVT+8ycdcqaYjWekuxlfHUVc
5k4kaSBF6qtr9U0Ks6eSF/X5UwKBgQDqvbE0b0GQUI40Z4HA/0xDxmsutZyI6nL1
2lylkgYC7Xwf9tXOSbVhbezOgH+rSnWIgMbwmrL9VleZd0UKKuBZyUrgTyP8m5V2
3pur7ONeSdD64/9UPdiuEo6C85SksLtHrwokCbJ44vHvfQ970Gm7Kif+dcDtqAMB
TY6SMYeq0QKBgQDTJNHasPZBdHC9LuhRyAjGbmKVJ5a+/sVEyacrHCot3kXZcaZV
nJFdU6NX35lBXHPrr1B/1MFRbJLvh5l/UC+JFkeOe466RurrmI1hqiEIWBQwS/FK
TdGJ0Vf2JdjKgz7qNh4hoAvXWu9kqTLQI5OksKZ6NW8q3kmhWXLcPxDYTwKBgQCp
CjUDx2J1ZC0je64qpy3qWIZyuoGg7wQeG0NAT+lYTmBmPEA3L0kYgipXgp1tYk9F
H0cjmKNwX67xarwi2EF7JsNuyE7n57o4QZHkus/45DtDkNAbf/X7VI2fq3zNJB+Z
PWmWDg2hk/wZM/vkc27QQ0lNqspl2elgFNOoX1aNIQKBgQCqPwgKDNlLJNkWMVyj
VDnNW0lfdOSDFNhFy4l1MZtn3ugRv7YPKF0XHn0A6OhjD719ru2zMtqiXxyFCj2j
6rqLEbQSF3lwhf1hK++hwVw48gnecfMHsjT462niy6lKglEOSROoUzCjFWmVzdXv
XnfIoRzRIkTfzcEqfYwldySlpw==
-----END PRIVATE KEY-----";

    public static void Main(string[] args)
    {
        Start(args[0], args[1], int.Parse(args[2]));
        Console.WriteLine("Serving " + args[0] + " and " + args[1] + " on port " + args[2]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(string game, string site, int port)
    {
        var hashlist = new SerializableDictionary<string, HashInfo>();
        foreach (var path in Directory.GetFiles(game, "*", SearchOption.AllDirectories))
            hashlist[Path.GetRelativePath(game, path).Replace('\\', '/')] = new HashInfo { hash = BuildHasher.HashFile(path), fileSize = new FileInfo(path).Length };
        var packed = new MemoryStream();
        using (var bzip = new BZip2OutputStream(packed) { IsStreamOwner = false })
            new BinaryFormatter().Serialize(bzip, hashlist);
        var list = packed.ToArray();
        var signature = Sign(list);
        // the launcher asks for a space as '_'
        var names = hashlist.Keys.ToDictionary(key => key.Replace(" ", "_"));

        var listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    var context = listener.GetContext();
                    var parts = context.Request.Url.AbsolutePath.Split('/', 4);
                    var body = parts.Length < 4 || parts[2] != "compressedassets" ? Read(Path.Combine(site, context.Request.Url.AbsolutePath.TrimStart('/')))
                        : parts[3] == "hashlist.hsh" ? list
                        : parts[3] == "hash.sign" ? signature
                        : parts[3].StartsWith("ClientBuild/") && names.TryGetValue(parts[3].Substring(12), out var name) ? Compress(Read(Path.Combine(game, name)))
                        : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null && context.Request.HttpMethod != "HEAD")
                        context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    public static byte[] Sign(byte[] data)
    {
        using (var rsa = RSA.Create())
        {
            rsa.ImportFromPem(PrivateKey);
            return rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    static byte[] Read(string path)
    {
        if (path.EndsWith("/"))
            path += "index.xml";
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    static byte[] Compress(byte[] data)
    {
        if (data == null)
            return null;
        var compressed = new MemoryStream();
        using (var gzip = new GZipStream(compressed, CompressionLevel.Optimal))
            gzip.Write(data);
        return compressed.ToArray();
    }
}
