/*
 * Option sets naming a compression level and the compression algorithm applied to a part.
 */
namespace Backup.Api
{
	public enum CompressionLevels
	{
		None,
		Normal
	}
	public enum CompressionMode
	{
		None,
		QuickLZ,
		GZip,
		Snappy
	}
}
