// Stand-in for Snappy.NET's SnappyCodec (Compress/Uncompress as 004_Backup calls them), handing on to IronSnappy.
namespace Snappy
{
    public static class SnappyCodec
    {
        public static byte[] Compress(byte[] uncompressed) => IronSnappy.Snappy.Encode(uncompressed);

        public static byte[] Uncompress(byte[] compressed) => IronSnappy.Snappy.Decode(compressed);
    }
}
