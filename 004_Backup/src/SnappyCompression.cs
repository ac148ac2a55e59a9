/*
 * Adapts the Snappy library's SnappyCodec to ICompression by handing each byte array straight to
 * its Compress or Uncompress call.
 */
using System.IO.Compression;
using Backup.Api.Compression;
using Snappy;

internal sealed class SnappyCompression : ICompression
{

    #region ICompression implementation overrides

    public byte[] Compress(byte[] uncompressedBytes)
    {
        return SnappyCodec.Compress(uncompressedBytes);
    }

    public byte[] Decompress(byte[] compressedBytes)
    {
        return SnappyCodec.Uncompress(compressedBytes);
    }

    #endregion // ICompression implementation overrides
}
