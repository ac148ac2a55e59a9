namespace zNTFS
{
    /// <summary>
    /// One record of a volume's file table: the name the record holds. The scanners' entries
    /// (AbMft.FileSystemScanner.FileEntry) are records of this kind.
    /// </summary>
    public class MFTFile
    {
        public string Name { get; set; }
    }
}
