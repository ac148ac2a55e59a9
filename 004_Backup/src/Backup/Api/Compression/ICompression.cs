/*
 * Contract for turning a byte array into compressed bytes and back.
 */
namespace Backup.Api.Compression
{
	public interface ICompression
	{
		byte[] Compress(byte[] source);
		byte[] Decompress(byte[] source);
	}
}
