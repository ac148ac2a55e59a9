using System;
using System.Collections.Generic;
using System.Linq;
using NorneZa;

namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// Finds the browsers and mail programs among the applications of the rules, by their names.
    /// </summary>
    public static class ApplicationIdHepler
    {
        private const string ApplicationName = "WashAndGo";

        public static IEnumerable<long> ChromeIds() => Ids(GetChrome(null));
        public static IEnumerable<long> InternetExplorerIds() => Ids(GetInternetExplorer(null));
        public static IEnumerable<long> FirefoxIds() => Ids(GetFirefox(null));
        public static IEnumerable<long> OperaIds() => Ids(GetOpera(null));
        public static IEnumerable<long> SafariIds() => Ids(GetSafari(null));
        public static IEnumerable<long> EdgeIds() => Ids(Find(null, "Edge"));
        public static IEnumerable<long> OutlookIds() => Ids(GetOutlook(null));
        public static IEnumerable<long> InternetThunderbirdIds() => Ids(GetThunderbird(null));
        public static IEnumerable<long> WinMailIds() => Ids(Find(null, "Windows Mail", "Windows Live Mail"));
        public static IEnumerable<long> OutlookExpressIds() => Ids(Find(null, "Outlook Express"));

        public static IEnumerable<IResultTreeNode> GetChrome(ErrorHandler errorHandler) => Find(errorHandler, "Chrome");
        public static IEnumerable<IResultTreeNode> GetInternetExplorer(ErrorHandler errorHandler) => Find(errorHandler, "Internet Explorer");
        public static IEnumerable<IResultTreeNode> GetFirefox(ErrorHandler errorHandler) => Find(errorHandler, "Firefox");
        public static IEnumerable<IResultTreeNode> GetOpera(ErrorHandler errorHandler) => Find(errorHandler, "Opera");
        public static IEnumerable<IResultTreeNode> GetSafari(ErrorHandler errorHandler) => Find(errorHandler, "Safari");
        public static IEnumerable<IResultTreeNode> GetThunderbird(ErrorHandler errorHandler) => Find(errorHandler, "Thunderbird");
        public static IEnumerable<IResultTreeNode> GetSilverlightCookies(ErrorHandler errorHandler) => Find(errorHandler, "Silverlight");

        /// <summary>Outlook, without Outlook Express.</summary>
        public static IEnumerable<IResultTreeNode> GetOutlook(ErrorHandler errorHandler)
        {
            return Find(errorHandler, "Outlook").Where(node => node.Name.IndexOf("Express", StringComparison.OrdinalIgnoreCase) < 0);
        }

        /// <summary>
        /// Whether any mail program is left to be cleaned.
        /// </summary>
        public static bool GetCleaningEmailsEnabled(ErrorHandler errorHandler)
        {
            return GetOutlook(errorHandler).Concat(GetThunderbird(errorHandler))
                .Concat(Find(errorHandler, "Windows Mail", "Windows Live Mail", "Outlook Express"))
                .Any(node => !node.IgnoredByCleaner);
        }

        public static IEnumerable<long> RemoveIgnoredByCleaner(IEnumerable<long> ids)
        {
            return ids.Where(id => !Settings.Current.BlacklistedIds.Contains(id)).ToList();
        }

        private static IEnumerable<long> Ids(IEnumerable<IResultTreeNode> nodes)
        {
            return nodes.Select(node => node.Id).ToList();
        }

        private static List<IResultTreeNode> Find(ErrorHandler errorHandler, params string[] names)
        {
            IResultTreeNode search = Search.GetAllSoftwares(ApplicationName, errorHandler ?? new ErrorHandler()).GetChildNodeWithName(Search.SEARCH);
            return search.ChildNodes
                .Where(node => names.Any(name => node.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
        }
    }
}
