/*
 * Network settings; member order sets NetworkPerformanceManager's entry list order.
 */
namespace PerformanceManager.Enums
{
    public enum NetworkPerformanceEnum
    {
        NoNetCrawling,
        SimultaneousDownloads,
        NetworkMapping,
    }
}
