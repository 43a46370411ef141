/*
 * Option sets choosing XML or binary format, and BZip, GZip or no compression.
 */
namespace SerializationUtilities
{
    public enum SerializationType {
        XML,
        Binary
    };
    public enum CompressionType {
        BZip,
        GZip,
        None
    };
}
