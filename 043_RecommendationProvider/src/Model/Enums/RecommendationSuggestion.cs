/*
 * Lists the three actions a RecommendedActionScope can suggest for fixing a recommendation.
 */
namespace RecommendationProvider.Model.Enums
{
    public enum RecommendationSuggestion
    {
        ChangeServiceStartType,
        Delete,
        ChangeValue
    }
}
