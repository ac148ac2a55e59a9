namespace ChuckCore.Perform.BackupTool
{
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Class that represents a Enty in a Zip archive
    /// The name will be adjusted to be used in the archive
    /// </summary>
    internal class CCoreZipEntry : ZipEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CCoreZipEntry"/> class. 
        /// Removes the colon after the Drive Letter from a filename to be able to use the file
        /// in a .zip archive
        /// </summary>
        /// <param name="name">Name of the archive</param>
        public CCoreZipEntry(string name) : base(name[1] == ':' ? name.Remove(1, 1) : name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CCoreZipEntry"/> class. 
        /// </summary>
        /// <param name="entry">entry</param>
        public CCoreZipEntry(ZipEntry entry) : base(entry)
        {
        }
    }
}
