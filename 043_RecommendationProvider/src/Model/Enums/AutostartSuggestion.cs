/*
 * Lists the five kinds of action an autostart recommendation can suggest.
 */
namespace RecommendationProvider.Model.Enums
{
    public enum AutostartSuggestion
    {
        Delete,
        Combine,
        Restructure,
        Deactivate,
        Delay_Autostart,
    }
}
