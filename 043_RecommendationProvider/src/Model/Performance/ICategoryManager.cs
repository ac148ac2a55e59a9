using PerformanceManager.Interfaces;

namespace RecommendationProvider.Model.Performance
{
    /// <summary>
    /// Turns a single performance entry into a Recommendation for the user.
    /// </summary>
    internal interface ICategoryManager
    {
        Recommendation GetItemRecommendation(IPerformanceEntry entry);
    }
}
