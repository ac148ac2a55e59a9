using AbCommons.Models;
using VelneRa.Interfaces;
using RecommendationProvider.Model.Enums;
using System;

namespace RecommendationProvider.Model
{
    /// <summary>
    /// Autostart recommendation that can switch its own ignore state and persist it to the ignore
    /// list.
    /// </summary>
    public class AutostartRecommendation : Recommendation
    {
        private AppInformation appInfo;

        public AutostartRecommendation(AppInformation appInfo)
        {
            this.appInfo = appInfo;
        }

        public AutostartSuggestion Suggestion { get; set; }

        //holds the date since when this application was delayed using the features of autostart delay
        public DateTime? DisabledSince { get; set; }

        //in some cases, there is a suggested autostart entry that bundles multiple other autostart entries
        public IAutostartEntry SuggestedAutostart { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// Toggles the ignore state. Ignoring adds a Name and Category entry to the file, and
        /// un-ignoring removes every entry with that Name and Category. The list is reloaded from
        /// disk on each call.
        /// </summary>
        public void IgnoreItem()
        {
            IgnoreList ignoreEntryList = new IgnoreList(appInfo);

            var ignoreEntry = new IgnoreListItem();
            ignoreEntry.Name = this.Name;
            ignoreEntry.Category = Category;
            ignoreEntry.isIgnored = !this.Ignore;
            // The Ignore property is set only after the file write, so a failed write leaves the
            // state unchanged.
            if (ignoreEntry.isIgnored == true)
            {
                ignoreEntryList.AddItem(ignoreEntry);
                Ignore = true;
            }
            else
            {
                ignoreEntryList.RemoveItem(ignoreEntry);
                Ignore = false;
            }
        }
    }
}
