namespace FusionLogic.Models
{
    /// <summary>
    /// Unlike ScanType, this also offers Computer as a scope beyond a single drive or folder.
    /// </summary>
    public enum ScanLocation
    {
        Computer,
        Drive,
        Folder,
        // The names the program uses: the folders it was given, and all folders of the computer
        SelectedFolders = Folder,
        AllFolders = Computer,
        // The source name for a scan of all sources at once
        ALL
    }
}
