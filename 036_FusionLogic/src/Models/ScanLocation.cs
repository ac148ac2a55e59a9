namespace FusionLogic.Models
{
    /// <summary>
    /// Unlike ScanType, this also offers Computer as a scope beyond a single drive or folder.
    /// </summary>
    public enum ScanLocation
    {
        Computer,
        Drive,
        Folder
    }
}
