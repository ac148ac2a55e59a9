using PerformanceManager.Models;
using System.Collections.Generic;

namespace RecommendationProvider.Model
{
    /// <summary>
    /// Adds per-registry-key target values to the general action scope.
    /// </summary>
    public class PerformanceActionScope : RecommendedActionScope
    {
        //holds the recommended value to set for special cases (mitigations, warnings)
        public Dictionary<RegKeyItem, object> RecommendedValues { get; set; }
    }
}
