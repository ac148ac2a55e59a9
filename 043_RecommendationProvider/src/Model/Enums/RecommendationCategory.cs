/*
 * Names the three categories that recommendations and ignore-list items are filed under.
 */
namespace RecommendationProvider.Model.Enums
{
    public enum RecommendationCategory
    {
        Services,
        Autostart,
        Performance,
    }
}
