using zNTFS;

namespace AbMft.FileSystemScanner
{
    /// <summary>
    /// A file or folder that a scanner listed: its record name, full path, sizes and type.
    /// </summary>
    public class FileEntry : MFTFile
    {
        public string FullPath { get; set; }

        /// <summary>
        /// The length of the file's data in bytes.
        /// </summary>
        public long RealSize { get; set; }

        /// <summary>
        /// The space the file takes on the volume; a directory walk sees the length only, so both sizes match.
        /// </summary>
        public long AllocatedSize { get; set; }

        public FileEntryType FileType { get; set; }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
