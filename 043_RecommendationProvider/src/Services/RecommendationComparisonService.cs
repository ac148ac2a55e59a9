/*
 * Filters service recommendations down to those whose suggested start type differs from the
 * current start mode of a matching service. Each kept recommendation is flagged as ignored when
 * its service's name is on an ignore list, which is built once from the app information in the
 * constructor. Null arrays, null entries and recommendations that are not service recommendations
 * are skipped.
 */
using AbCommons.Models;
using AbServiceManager.Model;
using PerformanceManager.Interfaces;
using RecommendationProvider.Model;
using System.Collections.Generic;
using System.Linq;

namespace RecommendationProvider.Services
{
    public class RecommendationComparisonService
    {
        IgnoreList ignoreList;

        public RecommendationComparisonService(AppInformation appInfo)
        {
            this.ignoreList = new IgnoreList(appInfo);
        }

        /// <summary>
        /// Results keep the input order. A recommendation whose name matches no current service is
        /// dropped.
        /// </summary>
        public List<Recommendation> compareRecommendation(List<WindowsService> currentService, List<Recommendation[]> recommendations)
        {

            List<Recommendation> relevantRecommendations = new List<Recommendation>();

            foreach (var recommendation in recommendations)
            {
                if (recommendation != null)
                    for (var i = 0; i < recommendation.Length; i++)
                    {
                        if (recommendation[i] != null && recommendation[i] is ServiceRecommendation)
                        {
                            var service = currentService.Where(s => s.Name == ((ServiceRecommendation)recommendation[i]).Name);

                            if (service != null && service.Count() > 0)
                            {
                                // If several current services share the name, only the first is
                                // compared.
                                var serv = service.First();

                                // For example, if the start mode equals the suggestion, the entry
                                // is dropped because nothing would change.
                                if (serv != null
                                    && serv.StartMode != ((ServiceRecommendation)recommendation[i]).StartTypeSuggestion
                                    )
                                {
                                    // This sets Ignore on the caller's own array element, and
                                    // ignored recommendations are still returned, only flagged.
                                    recommendation[i].Ignore = isIgnored(serv);
                                    relevantRecommendations.Add(recommendation[i]);
                                }
                            }
                        }
                    }
            }

            return relevantRecommendations;
        }

        /// <summary>
        /// Returns true when any ignore list entry's Name equals the object's Name. A null Entries
        /// list means nothing is ignored.
        /// </summary>
        private bool isIgnored(object obj)
        {
            if (ignoreList.Entries != null)
            {
                foreach (IgnoreListItem el in ignoreList.Entries)
                {
                    if (obj.GetType() == typeof(WindowsService) && el.Name == ((WindowsService)obj).Name)
                    {
                        return true;
                    }
                    if (obj.GetType() == typeof(IPerformanceEntry) && el.Name == ((IPerformanceEntry)obj).Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
