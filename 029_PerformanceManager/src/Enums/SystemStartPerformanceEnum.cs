/*
 * System start settings; their order sets SystemStartPerformanceManager's list order.
 */
namespace PerformanceManager.Enums
{
    public enum SystemStartPerformanceEnum
    {
        BootFileDefragmentation,
        CloseCrashedTask,
        ForceClosingService,
    }
}
