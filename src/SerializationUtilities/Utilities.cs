using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.BZip2;

namespace SerializationUtilities
{
    public static class Utilities
    {
        public static T ReadObjectFromStream<T>(Stream stream, SerializationType serialization, CompressionType compression)
        {
            if (compression == CompressionType.BZip)
                stream = new BZip2InputStream(stream);
            else if (compression == CompressionType.GZip)
                stream = new GZipStream(stream, CompressionMode.Decompress);

            if (serialization == SerializationType.Binary)
                return (T)new BinaryFormatter().Deserialize(stream);
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void DecompressGZip(Stream from, Stream to)
        {
            using (var gzip = new GZipStream(from, CompressionMode.Decompress, true))
                gzip.CopyTo(to);
        }

        // Writes the whole stream, whatever its position.
        public static void WriteStreamToFileStream(MemoryStream from, FileStream to)
        {
            from.WriteTo(to);
        }
    }
}
