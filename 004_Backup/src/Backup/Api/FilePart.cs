/*
 * One stored chunk of a file as a byte range in the backup stream; Length is end minus start.
 */
namespace Backup.Api
{
	public class FilePart
	{
		public FilePart() { }

		public long FileId { get; set; }
		public long StartPosition { get; set; }
		public long EndPosition { get; set; }
		public CompressionMode Compression { get; set; }
		public int Length
		{
			get
			{
				return (int)(this.EndPosition - this.StartPosition);
			}
		}
	}
}
