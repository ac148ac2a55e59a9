namespace AbDriveScan
{
    public enum EntryType
    {
        File = 0,
        Directory = 1
    }

    /// <summary>One entry of the drive index.</summary>
    public class Info
    {
        public string Path { get; set; }
        public EntryType EntryType { get; set; }
    }
}
