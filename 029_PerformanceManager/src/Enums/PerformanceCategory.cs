/*
 * Category that each manager passes into every entry it builds.
 */
namespace PerformanceManager.Enums
{
    public enum PerformanceCategory
    {
        System,
        SystemStart,
        Network,
        NTFS,
        Memory,
        Visualization,
    }
}
