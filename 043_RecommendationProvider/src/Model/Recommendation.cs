using AbCommons.ViewModels;
using RecommendationProvider.Model.Enums;

namespace RecommendationProvider.Model
{
    //every new Tool has to create a new Recommendation (or subclass of recommendation)
    //The recommendation wraps the information gathered by a tool and packs it in a more generic way
    //The recommendation also includes suggested actions a user can do to fix the recommendation
    public class Recommendation : BaseViewModel
    {
        /// <summary>
        /// Tool-independent base that raises property-change notifications so WPF bindings update
        /// when the user toggles ignore or the scope changes.
        /// </summary>
        private bool _ignore;					//is this recommendation ignored by the user?
        private string _name;					//name of the recommeded item
        private RecommendationCategory _category; //recommendation category: Services, Autostart, Performance
        private RecommendedActionScope _actionScope; //list of actions user can take to fix this recommendation

        public Recommendation()
        {
        }

        /// <summary>
        /// Bound in the UI. The subclasses' IgnoreItem methods keep this value in step with the
        /// persisted ignore list.
        /// </summary>
        public bool Ignore
        {
            get
            {
                return this._ignore;
            }
            set
            {
                this._ignore = value;
                base.InvokePropertyChanged("Ignore");
            }
        }

        /// <summary>
        /// Together with Category, this value forms the key used to match ignore-list entries, so
        /// renaming an item detaches it from its saved ignore state.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public RecommendationCategory Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
                base.InvokePropertyChanged("Category");
            }
        }

        /// <summary>
        /// Replacing the whole scope raises a notification, but changes made inside the existing
        /// scope object do not.
        /// </summary>
        public RecommendedActionScope ActionScope
        {
            get
            {
                return this._actionScope;
            }
            set
            {
                this._actionScope = value;
                base.InvokePropertyChanged("ActionScope");
            }
        }
    }
}
