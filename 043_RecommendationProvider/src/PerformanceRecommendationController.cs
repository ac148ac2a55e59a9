using System.Collections.Generic;
using AbCommons.Models;
using AbLog.Interfaces;
using PerformanceManager.Helper;
using PerformanceManager.Interfaces;
using PerformanceManager.Models;
using RecommendationProvider.Model;
using RecommendationProvider.Model.Enums;

namespace RecommendationProvider
{
    /// <summary>
    /// Recommends switching off the features that cost performance while they are on: the
    /// registry tweaks whose value disables a feature (ValueProvider.InverseLogic, e.g. the last
    /// access time or 8.3 names of NTFS).
    /// </summary>
    public class PerformanceRecommendationController
    {
        private readonly AppInformation appInfo;

        public PerformanceRecommendationController(AppInformation appInfo, IAbLog log)
        {
            this.appInfo = appInfo;
        }

        public List<Recommendation> getRecommendations(List<IPerformanceEntry> entries)
        {
            List<Recommendation> recommendations = new List<Recommendation>();
            if (entries != null)
            {
                IgnoreList ignoreList = new IgnoreList(appInfo);
                foreach (IPerformanceEntry entry in entries)
                {
                    Recommendation recommendation = getRecommendation(entry, ignoreList);
                    if (recommendation != null)
                    {
                        recommendations.Add(recommendation);
                    }
                }
            }
            return recommendations;
        }

        /// <summary>
        /// The recommendation for one entry, or null when there is none.
        /// </summary>
        public Recommendation getRecommendation(IPerformanceEntry entry)
        {
            return getRecommendation(entry, new IgnoreList(appInfo));
        }

        private Recommendation getRecommendation(IPerformanceEntry entry, IgnoreList ignoreList)
        {
            RegistryPerformanceEntry registryEntry = entry as RegistryPerformanceEntry;
            if (registryEntry == null || registryEntry.RegKeyItems.Count == 0
                || !ValueProvider.InverseLogic.Contains(registryEntry.RegKeyItems[0].KeyName) || !registryEntry.IsEnabled)
            {
                return null;
            }
            return new PerformanceRecommendation(appInfo)
            {
                Name = entry.Name,
                Category = RecommendationCategory.Performance,
                ActionScope = new RecommendedActionScope { Reason = entry.Description, ActionSuggestion = RecommendationSuggestion.ChangeValue },
                RecommendedValue = SetValueHelper.getToggleTargetValue(registryEntry.RegKeyItems[0]),
                Ignore = ignoreList.Contains(entry.Name, RecommendationCategory.Performance)
            };
        }
    }
}
