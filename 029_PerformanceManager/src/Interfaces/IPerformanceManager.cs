/*
 * Contract each category manager implements: build one entry from an enum value, or all its
 * entries.
 */
using System.Collections.Generic;

namespace PerformanceManager.Interfaces
{
    public interface IPerformanceManager
    {
        List<IPerformanceEntry> getPerformanceEntryList();

        IPerformanceEntry getPerformanceEntry<T>(T enumValue);

        void setRecommendedSettings();
    }
}
