/*
 * System settings; member order sets SystemPerformanceManager's entry list order.
 */
namespace PerformanceManager.Enums
{
    public enum SystemPerformanceEnum
    {
        MenuDelay,
        WindowsEventLog,
        WindowsEventLogFilter,
    }
}
