/*
 * Defines the check names and the record each check produces. CrawlerService assigns these
 * CrawlerCheckStrings values as Name keys, and SystemCrawlerController matches on them when
 * overlaying and upserting user definitions. Changing a value therefore stops saved entries with
 * the old name from matching. DiscoveryEntry is the record serialized to and read from the JSON
 * files.
 */
using System;

namespace SystemCrawler.model
{
    public static class CrawlerCheckStrings
    {
        /// <summary>
        /// These are writable static fields, not constants, so assigning one at run time changes
        /// the Name of every entry created afterwards.
        /// </summary>
        public static string IS_SSD = "isSSD";
        public static string HAS_ITUNES = "hasITunes";
        public static string HAS_PRINTERS = "hasPrinters";
        public static string HAS_SCANNER_DIGICAM = "hasScanner_Digicam";
        public static string HAS_TABLETPEN = "hasTabletpen";
        public static string HAS_VISTA_SIDEBAR = "hasVistaSidebar";
        public static string HAS_VM_WARE = "hasVMware";
        public static string IS_BACKUP_ENABLED = "isBackupEnabled";
        public static string IS_LOCKSCREEN_ENABLED = "isWin8LockScreenEnabled";
        public static string IS_MEDIA_SHARED = "isMediaShared";
        public static string IS_WIFI_ENABLED = "isWifiEnabled";
        public static string IS_WIN_UPDATE_ENABLED = "isWinUpdateEnabled";
        public static string IS_ERROR_REPORTING_ENABLED = "isErrorReportingEnabled";
        public static string IS_TIME_SYNC_ENABLED = "isTimeSyncEnabled";
        public static string IS_SEARCH_INDEXING_ENABLED = "isSearchIndexingEnabled";
        public static string IS_WIN_FIREWALL_ENABLED = "isWinFirewallEnabled";
        public static string USE_MOZILLA = "usesMozilla";
        public static string WINDOWS = "WindowsServiceRecommendations";
        public static string SPECIAL = "SpecialRecommendations";
        public static string HAS_MORE_USERACCOUNTS = "hasMoreUserAccounts";
        public static string HAS_DESIGN_PERFORMANCE_HIGH = "hasDesignPerformanceHigh";
        public static string HAS_DESIGN_PERFORMANCE_MID_HIGH = "hasDesignPerformanceMidHigh";
        public static string HAS_DESIGN_PERFORMANCE_MID_LOW = "hasDesignPerformanceMidLow";
        public static string HAS_DESIGN_PERFORMANCE_LOW = "hasDesignPerformanceLow";
        public static string HAS_DESIGN_PERFORMANCE_AUTO = "hasDesignPerformanceAuto";
         
    }

    public class DiscoveryEntry
    {
        public string Name { get; set; }

        public IndicationEnum[] Indication { get; set; }

        /// <summary>
        /// Null stands for a result that could not be determined, as distinct from false.
        /// </summary>
        public Boolean? value { get; set; }

        public Boolean isStatic { get; set; }
    }
}
