using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using AbServiceManager.Model;
using RecommendationProvider.Model;
using RecommendationProvider.Model.Autostarts;
using RecommendationProvider.Model.Enums;
using RecommendationProvider.Services;
using SystemCrawler;
using SystemCrawler.model;
using VelneRa.Enums;
using VelneRa.Interfaces;
using VelneRa.Models;

namespace RecommendationProvider
{
    /// <summary>
    /// Recommendations for the installed services (from the saved system crawl and the general
    /// Windows suggestions) and for the autostart entries (duplicates, dead targets, run-once
    /// entries that outlived a restart), each flagged when the user ignores it.
    /// </summary>
    public class RecommendationController
    {
        private static readonly AutorunType[] RunOnceTypes =
        {
            AutorunType.UserRunOnce, AutorunType.LocalRunOnce, AutorunType.LocalRunOnceEx,
            AutorunType.LocalRunOnceWow6432, AutorunType.LocalServicesOnce
        };

        private readonly AppInformation appInfo;
        private readonly IAbLog log;
        private readonly string runOnceFile;
        private List<AutostartRunOnceEntry> runOnceEntries;

        public RecommendationController(AppInformation appInfo, IAbLog log)
        {
            this.appInfo = appInfo;
            this.log = log;
            runOnceFile = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo) + StaticStrings.RunOnceJSONFileName;
        }

        /// <summary>
        /// The suggestions for the given services whose start mode differs from the suggested one.
        /// </summary>
        public List<Recommendation> getRecommendations(List<WindowsService> services)
        {
            ServiceRecommendationCreator creator = new ServiceRecommendationCreator(appInfo);
            List<Recommendation[]> suggestions = LoadFindings().Select(creator.getServiceRecommendation).ToList();
            suggestions.Add(new WindowsRecommendationService(appInfo).WindowsRecommendations.ToArray());
            return new RecommendationComparisonService(appInfo).compareRecommendation(services, suggestions);
        }

        /// <summary>
        /// The suggestion for one service, or null when there is none or it is already followed.
        /// </summary>
        public Recommendation getRecommendation(WindowsService service)
        {
            return getRecommendations(new List<WindowsService> { service }).FirstOrDefault();
        }

        /// <summary>
        /// Loads the run-once entries seen on earlier checks.
        /// </summary>
        public void registerAutostarts()
        {
            runOnceEntries = File.Exists(runOnceFile)
                ? SerializationHelper.JsonDeserializeFromFile<List<AutostartRunOnceEntry>>(runOnceFile)
                : new List<AutostartRunOnceEntry>();
        }

        /// <summary>
        /// Suggests deleting a second enabled entry for the same command, an entry whose program no
        /// longer exists, and a run-once entry that was already there before Windows last started
        /// (Windows deletes those once they ran). The run-once entries seen are saved.
        /// </summary>
        public List<Recommendation> getAutostartRecommendations(List<IAutostartEntry> autostarts)
        {
            if (runOnceEntries == null)
            {
                registerAutostarts();
            }
            IgnoreList ignoreList = new IgnoreList(appInfo);
            DateTime lastStart = DateTime.Now - TimeSpan.FromMilliseconds((uint)Environment.TickCount);
            HashSet<string> commands = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<AutostartRunOnceEntry> seenRunOnce = new List<AutostartRunOnceEntry>();
            List<Recommendation> recommendations = new List<Recommendation>();

            foreach (IAutostartEntry entry in autostarts)
            {
                string reason = null;
                if (entry.IsEnabled && !string.IsNullOrEmpty(entry.Path) && !commands.Add(entry.PathWithParameter))
                {
                    reason = AutostartReasons.AUTOSTART_DUPLICATE;
                }
                else if (Path.IsPathRooted(entry.Path) && !File.Exists(entry.Path))
                {
                    reason = AutostartReasons.AUTOSTART_DEADREFERENCE;
                }
                if (entry is RegistryEntry registryEntry && RunOnceTypes.Contains(entry.AutorunType))
                {
                    string regKey = registryEntry.RegistryKey?.Name;
                    AutostartRunOnceEntry seen = runOnceEntries.FirstOrDefault(r => r.Name == entry.Name && r.RegKey == regKey)
                        ?? new AutostartRunOnceEntry { Name = entry.Name, RegKey = regKey, firstCheck = DateTime.Now };
                    seenRunOnce.Add(seen);
                    if (reason == null && seen.firstCheck < lastStart)
                    {
                        reason = AutostartReasons.AUTOSTART_UNDELETED_TEMPORARY;
                    }
                }
                if (reason != null)
                {
                    recommendations.Add(CreateAutostartRecommendation(entry, reason, ignoreList));
                }
            }

            runOnceEntries = seenRunOnce;
            SerializationHelper.JsonSerializeToFile(runOnceEntries, runOnceFile);
            return recommendations;
        }

        private AutostartRecommendation CreateAutostartRecommendation(IAutostartEntry entry, string reason, IgnoreList ignoreList)
        {
            AutostartRecommendation recommendation = entry is RegistryEntry registryEntry
                ? new AutostartRegistryRecommendation(appInfo) { RegistryPath = registryEntry.RegistryKey?.Name }
                : new AutostartRecommendation(appInfo);
            recommendation.Name = entry.Name;
            recommendation.Type = entry.GetType();
            recommendation.Category = RecommendationCategory.Autostart;
            recommendation.Suggestion = AutostartSuggestion.Delete;
            recommendation.ActionScope = new RecommendedActionScope { Reason = reason, ActionSuggestion = RecommendationSuggestion.Delete };
            recommendation.Ignore = ignoreList.Contains(entry.Name, RecommendationCategory.Autostart);
            return recommendation;
        }

        /// <summary>
        /// The last saved crawl with the user's answers; none before the first crawl.
        /// </summary>
        private List<DiscoveryEntry> LoadFindings()
        {
            try
            {
                return (new SystemCrawlerController(appInfo, log).loadConfiguration() ?? new List<DiscoveryEntry>())
                    .Where(e => e != null && e.Name != null).ToList();
            }
            catch (FileNotFoundException)
            {
                log.Info("No system crawl saved yet: only the general service recommendations apply.");
                return new List<DiscoveryEntry>();
            }
        }
    }
}
