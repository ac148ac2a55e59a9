using System.Collections.Generic;

namespace BrowserSubProcess {
    /// <summary>A site the user allows in banking mode; its domain in lower case.</summary>
    public class WhiteListEntry {
        public string domain;
        public string title;
        public string url;
    }

    /// <summary>
    /// The sites allowed in banking mode.
    /// </summary>
    public static class WhitelistGlobal {
        public static HashSet<WhiteListEntry> currentWhiteList = new HashSet<WhiteListEntry>();

        public static void Addentrytowhitelist(WhiteListEntry entry) {
            currentWhiteList.Add(entry);
        }
    }
}
