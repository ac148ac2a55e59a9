namespace AbDriveScan.EventArgs
{
    /// <summary>Progress of an index run: how many entries it has read so far.</summary>
    public class CreatingDatabaseEventArgs : System.EventArgs
    {
        public CreatingDatabaseEventArgs(long numberOfFilesScanned)
        {
            NumberOfFilesScanned = numberOfFilesScanned;
        }

        public long NumberOfFilesScanned { get; private set; }
    }
}
