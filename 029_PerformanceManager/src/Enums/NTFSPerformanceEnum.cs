/*
 * Names the NTFS settings; mirrored in PerformanceIdenticator's NTFS group.
 */
namespace PerformanceManager.Enums
{
    public enum NTFSPerformanceEnum
    {
        AccessTime,
        SearchForShortcut,
        Dot3NameCreation,
    }
}
