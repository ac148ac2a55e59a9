/*
 * Identifiers that the managers stamp onto each entry they build. The first three, which have no
 * group comment, belong to SystemStartPerformanceEnum. Each manager's switch maps its enum to
 * these, because names differ. Members are numbered by position, so inserting one shifts every
 * later number.
 */
namespace PerformanceManager.Enums
{
    public enum PerformanceIdenticator
    {
        ForceClosing,
        BootFileDefragmentation,
        CloseCrashedTask,

        // MemoryPerformanceEnum
        Prefetching,

        UnloadDLLs,
        DisablePagingExecutive,

        // NetworkPerformanceEnum
        NetworkMapping,

        NoNetCrawling,
        SimultanousDownloads,

        // NTFSPerformanceEnum
        Dot3NameCreationEntry,

        ShortcutSearch,
        AccessTime,

        // SystemPerformanceEnum
        MenuDelay,

        WindowsEventLog,
        WindowsEventLogFilter,

        // VisualEffectsPerformanceEnum
        SmoothTaskbar,

        MinMaximizingAnimation,
        MouseCursorShadow,
        MovingContent,
        Aero,
        WindowsDesign,
        DesignProfile,
    }
}
