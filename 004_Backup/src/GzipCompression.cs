/*
 * Implements ICompression with GZipStream over in-memory streams. Compress writes the whole input
 * through a compressing stream. Decompress reads a decompressing stream in chunks until it is
 * drained.
 */
using System.IO;
using System.IO.Compression;
using Backup.Api.Compression;

internal sealed class GzipCompression : ICompression
{

    #region ICompression implementation overrides

    public byte[] Compress(byte[] uncompressedBytes)
    {
        using (var sourceStream = new MemoryStream(uncompressedBytes.Length))
        {
            // The GZipStream must be disposed before ToArray, so that its final block and trailer
            // reach sourceStream.
            using (var zipStream = new GZipStream(sourceStream, CompressionMode.Compress))
            {
                zipStream.Write(uncompressedBytes, 0, uncompressedBytes.Length);
            }
            return sourceStream.ToArray();
        }
    }

    public byte[] Decompress(byte[] compressedBytes)
    {
        // The capacity guess is one third above the input size; for example, 300 compressed bytes
        // give 400. Each read buffer has the same size.
        int BUFFER_SIZE = (compressedBytes.Length + (compressedBytes.Length)/3);
        using (var uncompressedStream = new MemoryStream(BUFFER_SIZE))
        {
            using (var compressedStream = new MemoryStream(compressedBytes))
            {
                using (var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
                {
                    byte[] buffer = null;
                    int count = 0;
                    do
                    {
                        buffer = new byte[BUFFER_SIZE];
                        // Read returns 0 only at the end of the stream, and that ends the loop.
                        count = zipStream.Read(buffer, 0, buffer.Length);
                        uncompressedStream.Write(buffer, 0, count);
                    }
                    while (count > 0);
                    return uncompressedStream.ToArray();
                }
            }
        }
    }

    #endregion // ICompression implementation overrides
}
