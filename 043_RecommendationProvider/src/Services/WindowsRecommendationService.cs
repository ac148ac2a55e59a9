/*
 * Builds a fixed list of four service suggestions that do not depend on any check result, each
 * with CrawlerCheckStrings.WINDOWS as its Reason. The constructor fills WindowsRecommendations
 * once, and the private builders create each ServiceRecommendation with an object initializer
 * around the caller's AppInformation.
 */
namespace RecommendationProvider.Services
{
    using System.Collections.Generic;
    using AbCommons.Models;
    using RecommendationProvider.Model;
    using RecommendationProvider.Model.Enums;
    using SystemCrawler.model;

    public class WindowsRecommendationService
    {
        public WindowsRecommendationService(AppInformation appInfo)
        {
            // List order follows these Add calls, not the order the builders are declared in.
            // PcaSvc is first, Fax second, WPDBusEnum third and DPS fourth.
            this.WindowsRecommendations = new List<Recommendation>();
            this.WindowsRecommendations.Add(this.getApplicationCompatibilityRecommendation(appInfo));
            this.WindowsRecommendations.Add(this.getFaxRecommendation(appInfo));
            this.WindowsRecommendations.Add(this.getEnumeratorRecommendation(appInfo));
            this.WindowsRecommendations.Add(this.getDpsRecommendation(appInfo));
        }

        /// <summary>
        /// The public setter lets callers replace the whole list. Nothing in this class rebuilds it
        /// after the constructor.
        /// </summary>
        public List<Recommendation> WindowsRecommendations { get; set; }

        /// <summary>
        /// PcaSvc is the only one of the four entries with ChangeCurrentState false, so only its
        /// start type is suggested.
        /// </summary>
        private Recommendation getApplicationCompatibilityRecommendation(AppInformation appInfo)
        {
            return new ServiceRecommendation(appInfo)
            {
                ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.WINDOWS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType },
                Category = RecommendationCategory.Services,
                Ignore = false,
                Name = "PcaSvc",
                StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual,
                ChangeCurrentState = false
            };
        }

        /// <summary>
        /// Fax is the only entry here suggested as Disabled; the other three get Manual.
        /// </summary>
        private Recommendation getFaxRecommendation(AppInformation appInfo)
        {
            return new ServiceRecommendation(appInfo)
            {
                ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.WINDOWS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType },
                Category = RecommendationCategory.Services,
                Ignore = false,
                Name = "Fax",
                StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled,
                ChangeCurrentState = true
            };
        }

        private Recommendation getDpsRecommendation(AppInformation appInfo)
        {
            return new ServiceRecommendation(appInfo)
            {
                ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.WINDOWS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType },
                Category = RecommendationCategory.Services,
                Ignore = false,
                Name = "DPS",
                StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual,
                ChangeCurrentState = true
            };
        }

        private Recommendation getEnumeratorRecommendation(AppInformation appInfo)
        {
            return new ServiceRecommendation(appInfo)
            {
                ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.WINDOWS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType },
                Category = RecommendationCategory.Services,
                Ignore = false,
                Name = "WPDBusEnum",
                StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual,
                ChangeCurrentState = true
            };
        }
    }
}
