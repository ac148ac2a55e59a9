/*
 * Adapts QuickLzCodec to ICompression. Compression uses method 1; decompression follows the method
 * recorded in the header.
 */
using Backup.Api.Compression;

internal sealed class QuickLzCompression : ICompression
{
    #region ICompression implementation overrides

    public byte[] Compress(byte[] uncompressedBytes)
    {
        return QuickLzCodec.Compress(uncompressedBytes);
    }

    public byte[] Decompress(byte[] compressedBytes)
    {
        return QuickLzCodec.Decompress(compressedBytes);
    }

    #endregion // ICompression implementation overrides
}
