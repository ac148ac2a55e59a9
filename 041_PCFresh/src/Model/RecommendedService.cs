/*
 * Wraps a Windows service for display with an optional service recommendation, and fills the
 * inherited Name and Category from them.
 */
using AbCommons.ViewModels;
using AbServiceManager.Model;
using RecommendationProvider.Model;

namespace PCFresh.Model
{
    public class RecommendedService : AbstractRecommended
    {

        private WindowsService _winService;
        public WindowsService WinService
        {
            get { return _winService; }
            set
            {
                _winService = value;
                // Name shows the service's Caption; its notification is raised before this
                // property's own.
                Name = value.Caption;
                InvokePropertyChanged(nameof(WinService));
            }
        }

        private ServiceRecommendation _serviceRecommendation;
        public ServiceRecommendation ServiceRecommendation
        {
            get { return _serviceRecommendation; }
            set
            {
                _serviceRecommendation = value;

                // A null recommendation marks the service NOT_RECOMMENDED, and any other value
                // marks it IS_RECOMMENDED.
                if(value == null)
                {
                    Category = NOT_RECOMMENDED;
                }
                else
                {
                    Category = IS_RECOMMENDED;
                }

                InvokePropertyChanged(nameof(ServiceRecommendation));
            }
        }
    }
}
