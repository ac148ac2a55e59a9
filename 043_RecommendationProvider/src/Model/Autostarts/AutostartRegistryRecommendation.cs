using AbCommons.Models;
using RecommendationProvider.Model.Enums;

namespace RecommendationProvider.Model.Autostarts
{
    /// <summary>
    /// Adds the source registry path to an autostart recommendation.
    /// </summary>
    public class AutostartRegistryRecommendation : AutostartRecommendation
    {
        public AutostartRegistryRecommendation(AppInformation appInfo) : base(appInfo)
        {

        }

        //recommendations are serializeable and therefore they cannot contain a reference to an IRegistryEntry
        public string RegistryPath { get; set; }
    }
}
