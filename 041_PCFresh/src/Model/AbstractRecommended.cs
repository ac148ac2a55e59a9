/*
 * Holds the shared state of a recommendable item for binding: a display name and a category string
 * that starts as NOT_RECOMMENDED. Each setter raises a property-changed notification through the
 * base view model, even when the value is unchanged.
 */
using AbCommons.ViewModels;
using RecommendationProvider.Model;

namespace PCFresh.Model
{
    public class AbstractRecommended : BaseViewModel
    {
        public const string IS_RECOMMENDED = "isRecommended";
        public const string NOT_RECOMMENDED = "notRecommended";

        private string _category = NOT_RECOMMENDED;
        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                InvokePropertyChanged(nameof(Category));
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                InvokePropertyChanged(nameof(Name));
            }
        }
    }
}
