/*
 * Performance recommendation that carries a value to apply and can toggle its own entry in the
 * persisted ignore list.
 */
using AbCommons.Models;
using PerformanceManager.Models;

namespace RecommendationProvider.Model
{
    //every new Category has to create a new Performance Recommendation (or subclass of performance recommendation)
    public class PerformanceRecommendation : Recommendation
    {

        private AppInformation appInfo;

        public PerformanceRecommendation(AppInformation appInfo)
        {
            this.appInfo = appInfo;
        }

        private object _recommendedValue;

        public object RecommendedValue
        {
            get { return _recommendedValue; }
            set
            {
                // Raises change notification so bound views pick up the new value.
                _recommendedValue = value; InvokePropertyChanged("RecommendedValue");
            }
        }
        
        /// <summary>
        /// The ignore-list key is the entry's name rather than this recommendation's Name. Each
        /// call flips the state: when Ignore is false the item is added and the file written; when
        /// true every item with that name and category is removed.
        /// </summary>
        public void IgnoreItem(RegistryPerformanceEntry entry)
        {
            IgnoreList ignoreEntryList = new IgnoreList(appInfo);

            var ignoreEntry = new IgnoreListItem();
            ignoreEntry.Name = entry.Name;
            ignoreEntry.Category = Category;
            ignoreEntry.isIgnored = !this.Ignore;
            if (ignoreEntry.isIgnored == true)
            {
                ignoreEntryList.AddItem(ignoreEntry);
                Ignore = true;
            }
            else
            {
                // RemoveItem throws ArgumentException when no ignore file existed, and Ignore then
                // stays true.
                ignoreEntryList.RemoveItem(ignoreEntry);
                Ignore = false;
            }
        }
    }
}
