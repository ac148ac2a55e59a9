/*
 * Turns one system-check result into an array of suggested start types for Windows services.
 * getServiceRecommendation matches the entry's Name against CrawlerCheckStrings constants and
 * passes the entry to the builder for that check. Each builder creates ServiceRecommendation
 * objects that share the AppInformation given to the constructor and carry the check's constant as
 * their Reason. Most builders branch on the entry's value and pick different start types for true
 * and false. get_VMWare_Recommendation and get_Mozilla_Recommendation ignore value entirely.
 * getAutoRecommendationBasedOnOS and one inline version test make some suggestions depend on the
 * running Windows version.
 */
namespace RecommendationProvider.Services
{
    using AbCommons.Models;
    using RecommendationProvider.Model;
    using RecommendationProvider.Model.Enums;
    using SystemCrawler.model;

    internal class ServiceRecommendationCreator
    {
        /// <summary>
        /// Passed unchanged into every ServiceRecommendation this class builds. It is set only in
        /// the constructor and never reassigned afterwards.
        /// </summary>
        private AppInformation appInfo;

        /// <summary>
        /// Stores appInfo without a null check, so a null argument is handed on as-is to every
        /// ServiceRecommendation built later.
        /// </summary>
        public ServiceRecommendationCreator(AppInformation appInfo)
        {
            this.appInfo = appInfo;
        }

        /// <summary>
        /// Callers must handle two empty outcomes. A null result means no branch here produced
        /// suggestions, for example when Name matches none of the listed constants. An empty array
        /// means a builder ran but the entry's value matched neither of its branches.
        /// </summary>
        public Recommendation[] getServiceRecommendation(DiscoveryEntry entry)
        {
            string checkName = entry.Name;

            // Names are tested in sequence with the instance string Equals, which is ordinal and
            // case-sensitive, and the first match wins. If two constants held the same text, only
            // the earlier branch would ever run. A null Name throws NullReferenceException at this
            // first comparison.
            if (checkName.Equals(CrawlerCheckStrings.IS_SSD))
            {
                return this.get_SSD_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_ITUNES))
            {
                return this.get_iTunes_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_PRINTERS))
            {
                return this.get_Printer_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_SCANNER_DIGICAM))
            {
                return this.get_Scanner_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_TABLETPEN))
            {
                return this.get_TabletPen_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_VISTA_SIDEBAR))
            {
                return this.get_VistaSidebar_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_BACKUP_ENABLED))
            {
                return this.get_Backup_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_LOCKSCREEN_ENABLED))
            {
                return this.get_Lockscreen_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_MEDIA_SHARED))
            {
                return this.get_SharedMedia_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_WIFI_ENABLED))
            {
                return this.get_Wifi_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_WIN_UPDATE_ENABLED))
            {
                return this.get_Update_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_ERROR_REPORTING_ENABLED))
            {
                return this.get_ErrorReporting_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_TIME_SYNC_ENABLED))
            {
                return this.get_TimeSync_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_WIN_FIREWALL_ENABLED))
            {
                return this.get_Firewall_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.IS_SEARCH_INDEXING_ENABLED))
            {
                return this.get_SearchIndex_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.HAS_VM_WARE))
            {
                return this.get_VMWare_Recommendation(entry);
            }
            else if (checkName.Equals(CrawlerCheckStrings.USE_MOZILLA))
            {
                return this.get_Mozilla_Recommendation(entry);
            }
            else
            {
                // Any check name not listed above ends here. Returning null rather than an empty
                // array tells callers that no builder in this class handled the entry.
                return null;
            }
        }

        /// <summary>
        /// Always returns suggestions for defragsvc, SysMain and WSearch, in that order, for either
        /// answer of the drive check. When the check is true, defragsvc is moved away from an
        /// automatic start and the other two go to Manual. When it is false, all three get an
        /// automatic start type and none is flagged to change its current state.
        /// </summary>
        private Recommendation[] get_SSD_Recommendation(DiscoveryEntry source)
        {
            // Only an exact true enters this branch and only an exact false enters the next. Any
            // other value skips both and reaches the empty array at the end.
            if (source.value == true)
            {
                // ActionScope, Category and Ignore are the same on all three objects built here.
                // Only Name, StartTypeSuggestion and ChangeCurrentState differ between them.
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "defragsvc";
                // Only Win10_1809, Win10_1909 and Win11 give defragsvc a Manual start. Every other
                // value of WindowsVersionHelper.Version falls to Disabled. For example, Win11
                // yields Manual, while a version outside these three yields Disabled.
                if (AbCommons.Helper.WindowsVersionHelper.Version == AbCommons.Helper.WindowsVersion.Win10_1809 || AbCommons.Helper.WindowsVersionHelper.Version == AbCommons.Helper.WindowsVersion.Win10_1909 || AbCommons.Helper.WindowsVersionHelper.Version == AbCommons.Helper.WindowsVersion.Win11)
                {
                    serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                }
                else
                {
                    serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled;
                }
                // In the true case, defragsvc is the only one of the three flagged with
                // ChangeCurrentState. SysMain and WSearch receive only a new start type.
                serviceRec1.ChangeCurrentState = true;

                ServiceRecommendation serviceRec2 = new ServiceRecommendation(this.appInfo);
                serviceRec2.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec2.Category = RecommendationCategory.Services;
                serviceRec2.Ignore = false;
                serviceRec2.Name = "SysMain";
                // Unlike defragsvc, SysMain and WSearch get Manual here on every Windows version.
                serviceRec2.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec2.ChangeCurrentState = false;

                ServiceRecommendation serviceRec3 = new ServiceRecommendation(this.appInfo);
                serviceRec3.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec3.Category = RecommendationCategory.Services;
                serviceRec3.Ignore = false;
                serviceRec3.Name = "WSearch";
                serviceRec3.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec3.ChangeCurrentState = false;

                return new Recommendation[] { serviceRec1, serviceRec2, serviceRec3 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "defragsvc";
                // This start type comes from getAutoRecommendationBasedOnOS: AutomaticDelayedStart
                // on Win11, Automatic otherwise. WSearch below uses the same helper, but SysMain
                // is fixed at Automatic on every version.
                serviceRec1.StartTypeSuggestion = this.getAutoRecommendationBasedOnOS();
                serviceRec1.ChangeCurrentState = false;

                ServiceRecommendation serviceRec2 = new ServiceRecommendation(this.appInfo);
                serviceRec2.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec2.Category = RecommendationCategory.Services;
                serviceRec2.Ignore = false;
                serviceRec2.Name = "SysMain";
                serviceRec2.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Automatic;
                serviceRec2.ChangeCurrentState = false;

                ServiceRecommendation serviceRec3 = new ServiceRecommendation(this.appInfo);
                serviceRec3.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_SSD, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec3.Category = RecommendationCategory.Services;
                serviceRec3.Ignore = false;
                serviceRec3.Name = "WSearch";
                serviceRec3.StartTypeSuggestion = this.getAutoRecommendationBasedOnOS();
                serviceRec3.ChangeCurrentState = false;

                return new Recommendation[] { serviceRec1, serviceRec2, serviceRec3 };
            }
            // Reached only when value equals neither true nor false. The empty array here differs
            // from the null returned by getServiceRecommendation for unknown checks.
            return new Recommendation[0];
        }

        /// <summary>
        /// Both branches return a one-element array holding serviceRec1, which is flagged with
        /// ChangeCurrentState. Only its start type depends on value: Manual when the check is true,
        /// Disabled when it is false.
        /// </summary>
        private Recommendation[] get_iTunes_Recommendation(DiscoveryEntry source)
        {
            if (source.value == true)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "iPod Service";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                ServiceRecommendation serviceRec2 = new ServiceRecommendation(this.appInfo);
                serviceRec2.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec2.Category = RecommendationCategory.Services;
                serviceRec2.Ignore = false;
                serviceRec2.Name = "Bonjour Service";
                serviceRec2.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled;
                serviceRec2.ChangeCurrentState = true;

                ServiceRecommendation serviceRec3 = new ServiceRecommendation(this.appInfo);
                serviceRec3.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec3.Category = RecommendationCategory.Services;
                serviceRec3.Ignore = false;
                serviceRec3.Name = "Apple Mobile Device Service";
                serviceRec3.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec3.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "iPod Service";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled;
                serviceRec1.ChangeCurrentState = true;

                ServiceRecommendation serviceRec2 = new ServiceRecommendation(this.appInfo);
                serviceRec2.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec2.Category = RecommendationCategory.Services;
                serviceRec2.Ignore = false;
                serviceRec2.Name = "Bonjour Service";
                serviceRec2.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled;
                serviceRec2.ChangeCurrentState = true;

                ServiceRecommendation serviceRec3 = new ServiceRecommendation(this.appInfo);
                serviceRec3.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_ITUNES, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec3.Category = RecommendationCategory.Services;
                serviceRec3.Ignore = false;
                serviceRec3.Name = "Apple Mobile Device Service";
                serviceRec3.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Disabled;
                serviceRec3.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            return new Recommendation[0];
        }

        /// <summary>
        /// Spooler gets Automatic with no state change when the check is true. It gets Manual with
        /// ChangeCurrentState set when the check is false. So only the false answer flags the
        /// service's current state.
        /// </summary>
        private Recommendation[] get_Printer_Recommendation(DiscoveryEntry source)
        {
            if (source.value == true)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_PRINTERS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "Spooler";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Automatic;
                serviceRec1.ChangeCurrentState = false;

                return new Recommendation[] { serviceRec1 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_PRINTERS, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "Spooler";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            // Same fallback as the other value-based builders: a value that is neither true nor
            // false gives an empty array.
            return new Recommendation[0];
        }

        private Recommendation[] get_Scanner_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_TabletPen_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_VistaSidebar_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_Backup_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_Lockscreen_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_SharedMedia_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        /// <summary>
        /// WlanSvc is flagged with ChangeCurrentState in both branches. The two answers differ only
        /// in start type: Automatic for true, Manual for false.
        /// </summary>
        private Recommendation[] get_Wifi_Recommendation(DiscoveryEntry source)
        {
            if (source.value == true)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_WIFI_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "WlanSvc";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Automatic;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_WIFI_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "WlanSvc";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            return new Recommendation[0];
        }

        /// <summary>
        /// Both branches build the same wuauserv suggestion, Manual with ChangeCurrentState true.
        /// The result therefore depends on value only in that a value matching neither branch gives
        /// an empty array.
        /// </summary>
        private Recommendation[] get_Update_Recommendation(DiscoveryEntry source)
        {
            if (source.value == true)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_WIN_UPDATE_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "wuauserv";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_WIN_UPDATE_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "wuauserv";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }

            return new Recommendation[0];
        }

        private Recommendation[] get_ErrorReporting_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        /// <summary>
        /// When the check is true, W32Time gets the OS-dependent automatic type and no state
        /// change. For example, value true on Win11 gives AutomaticDelayedStart. When the check is
        /// false, it gets Manual with ChangeCurrentState set.
        /// </summary>
        private Recommendation[] get_TimeSync_Recommendation(DiscoveryEntry source)
        {
            if (source.value == true)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_TIME_SYNC_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "W32Time";
                serviceRec1.StartTypeSuggestion = this.getAutoRecommendationBasedOnOS();
                serviceRec1.ChangeCurrentState = false;

                return new Recommendation[] { serviceRec1 };
            }
            else if (source.value == false)
            {
                ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
                serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.IS_TIME_SYNC_ENABLED, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
                serviceRec1.Category = RecommendationCategory.Services;
                serviceRec1.Ignore = false;
                serviceRec1.Name = "W32Time";
                serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
                serviceRec1.ChangeCurrentState = true;

                return new Recommendation[] { serviceRec1 };
            }
            return new Recommendation[0];
        }

        private Recommendation[] get_SearchIndex_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        private Recommendation[] get_Firewall_Recommendation(DiscoveryEntry source)
        {
            return null;
        }

        /// <summary>
        /// Never reads source.value. Any entry whose name matches the check returns the same four
        /// suggestions, all Manual and none flagged with ChangeCurrentState.
        /// </summary>
        private Recommendation[] get_VMWare_Recommendation(DiscoveryEntry source)
        {
            ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
            serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_VM_WARE, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
            serviceRec1.Category = RecommendationCategory.Services;
            serviceRec1.Ignore = false;
            serviceRec1.Name = "VMAuthdService";
            serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
            serviceRec1.ChangeCurrentState = false;

            ServiceRecommendation serviceRec2 = new ServiceRecommendation(this.appInfo);
            serviceRec2.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_VM_WARE, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
            serviceRec2.Category = RecommendationCategory.Services;
            serviceRec2.Ignore = false;
            serviceRec2.Name = "VMnetDHCP";
            serviceRec2.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
            serviceRec2.ChangeCurrentState = false;

            ServiceRecommendation serviceRec3 = new ServiceRecommendation(this.appInfo);
            serviceRec3.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_VM_WARE, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
            serviceRec3.Category = RecommendationCategory.Services;
            serviceRec3.Ignore = false;
            serviceRec3.Name = "VMUSBArbService";
            serviceRec3.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
            serviceRec3.ChangeCurrentState = false;

            ServiceRecommendation serviceRec4 = new ServiceRecommendation(this.appInfo);
            serviceRec4.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.HAS_VM_WARE, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
            serviceRec4.Category = RecommendationCategory.Services;
            serviceRec4.Ignore = false;
            serviceRec4.Name = "VMware NAT Service";
            serviceRec4.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
            serviceRec4.ChangeCurrentState = false;

            // The returned order is serviceRec1, serviceRec2, serviceRec4, serviceRec3, which is
            // not the construction order. Any consumer that indexes by position sees the
            // fourth-built entry before the third.
            return new Recommendation[] { serviceRec1, serviceRec2, serviceRec4, serviceRec3 };
        }

        /// <summary>
        /// Like the VMWare builder, this ignores source.value. Any matching entry returns one
        /// Manual suggestion with ChangeCurrentState false.
        /// </summary>
        private Recommendation[] get_Mozilla_Recommendation(DiscoveryEntry source)
        {
            ServiceRecommendation serviceRec1 = new ServiceRecommendation(this.appInfo);
            serviceRec1.ActionScope = new RecommendedActionScope() { Reason = CrawlerCheckStrings.USE_MOZILLA, ActionSuggestion = RecommendationSuggestion.ChangeServiceStartType };
            serviceRec1.Category = RecommendationCategory.Services;
            serviceRec1.Ignore = false;
            serviceRec1.Name = "MozillaMaintenance";
            serviceRec1.StartTypeSuggestion = AbServiceManager.Model.Enums.ServiceStartType.Manual;
            serviceRec1.ChangeCurrentState = false;

            return new Recommendation[] { serviceRec1 };
        }

        /// <summary>
        /// Used by the drive-check false branch for defragsvc and WSearch, and by the time-sync
        /// true branch. Win11 maps to AutomaticDelayedStart, and every other Version value maps to
        /// Automatic. The version is read again on each call.
        /// </summary>
        private AbServiceManager.Model.Enums.ServiceStartType getAutoRecommendationBasedOnOS()
        {
            if (AbCommons.Helper.WindowsVersion.Win11 == AbCommons.Helper.WindowsVersionHelper.Version)
            {
                return AbServiceManager.Model.Enums.ServiceStartType.AutomaticDelayedStart;
            }
            else
            {
                return AbServiceManager.Model.Enums.ServiceStartType.Automatic;
            }
        }
    }
}
