/*
 * Contract for one tunable setting: the display text, identifier and category set by the managers,
 * an enabled flag, and Change taking the new value.
 */
using PerformanceManager.Enums;

namespace PerformanceManager.Interfaces
{
    public interface IPerformanceEntry
    {
        string Name { get; set; }

        string Description { get; set; }

        PerformanceIdenticator Identicator { get; set; }

        PerformanceCategory Category { get; set; }

        bool IsEnabled { get; set; }

        void Change(object value);
    }
}
