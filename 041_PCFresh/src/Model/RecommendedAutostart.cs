/*
 * Wraps an autostart entry for display and pairs it with an optional recommendation. Assigning the
 * entry copies its Name into the inherited Name, and assigning the recommendation sets the
 * inherited Category. A view bound to Name and Category therefore follows both without extra
 * wiring.
 */
using AbCommons.Helper;
using AbCommons.ViewModels;
using RecommendationProvider.Model;
using VelneRa.Interfaces;
using RecommendationProvider;
using System.Windows.Media;

namespace PCFresh.Model
{
    public class RecommendedAutostart : AbstractRecommended
    {


        private ImageSource _fileIcon;
        public ImageSource FileIcon
        {
            get { return _fileIcon; }
            set
            {
                _fileIcon = value;
                InvokePropertyChanged(nameof(FileIcon));
            }
        }


        private IAutostartEntry _autostartItem;
        public IAutostartEntry AutostartItem
        {
            get { return _autostartItem; }
            set
            {
                _autostartItem = value;
                Name = value.Name;
                InvokePropertyChanged(nameof(AutostartItem));
            }
        }

        private Recommendation _autoStartRecommendationItem;
        public Recommendation AutostartRecommendationItem
        {
            get { return _autoStartRecommendationItem; }
            set
            {
                _autoStartRecommendationItem = value;

                // Category depends only on whether a recommendation is present: null gives
                // NOT_RECOMMENDED and any object gives IS_RECOMMENDED. The Category notification
                // is raised before this property's own.
                if (value == null)
                {
                    Category = NOT_RECOMMENDED;
                }
                else
                {
                    Category = IS_RECOMMENDED;
                }
                
                InvokePropertyChanged(nameof(AutostartRecommendationItem));
            }
        }

        

        public delegate void UpdateEventHandler();
    }
}
