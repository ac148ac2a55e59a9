/*
 * Service recommendation holding a suggested start type and a flag for changing the current state,
 * and toggling its listing in the persisted ignore list.
 */
using AbCommons.Models;
using AbServiceManager.Model.Enums;

namespace RecommendationProvider.Model
{
    //every new Category has to create a new ServiceRecommendation (or subclass of serviceRecommendation)
    public class ServiceRecommendation : Recommendation
    {
        private AppInformation appInfo;
        private ServiceStartType _startTypeSuggestion;
        private bool _changeCurrentState;

        public ServiceRecommendation(AppInformation appInfo)
        {
            this.appInfo = appInfo;
        }

        /// <summary>
        /// Unlike Ignore and Category, these setters raise no change notification.
        /// </summary>
        public ServiceStartType StartTypeSuggestion
        {
            get
            {
                return _startTypeSuggestion;
            }
            set
            {
                _startTypeSuggestion = value;
            }
        }

        public bool ChangeCurrentState
        {
            get
            {
                return _changeCurrentState;
            }

            set
            {
                _changeCurrentState = value;
            }
        }
        /// <summary>
        /// Keys the ignore item on this.Name and Category. For example, Ignore false makes
        /// isIgnored true, so the item is appended, the file rewritten and Ignore set to true; a
        /// second call removes it again.
        /// </summary>
        public void IgnoreItem()
        {
            IgnoreList ignoreEntryList = new IgnoreList(appInfo);

            var ignoreEntry = new IgnoreListItem();
            ignoreEntry.Name = this.Name;
            ignoreEntry.Category= Category;
            ignoreEntry.isIgnored = !this.Ignore;
            if (ignoreEntry.isIgnored==true)
            {
                ignoreEntryList.AddItem(ignoreEntry);
                Ignore = true;
            }
            else
            {
                // This throws ArgumentException if no ignore file existed, leaving Ignore
                // unchanged.
                ignoreEntryList.RemoveItem(ignoreEntry);
                Ignore = false;
            }
        }
    }
}
