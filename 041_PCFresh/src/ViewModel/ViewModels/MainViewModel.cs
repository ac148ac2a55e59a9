/*
 * Drives page navigation for the main window: Init builds the settings view model, runs the system
 * crawler and saves its JSON, then selects the dashboard. Each page change goes through
 * ActualView, which raises ViewChanged instead of PropertyChanged.
 */
using System.Collections.Generic;
using System.Windows;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using SystemCrawler;

namespace PCFresh.ViewModel.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private SettingsViewModel _settingsViewModel;
        private View _actualView;
        private RelayCommandGeneric<View> _showPageCommand;
        private Visibility _bildOnlineVisibility;
        private string _title;

        /// <summary>
        /// Nothing in this class adds views to this list, so the fullscreen flag sent with
        /// ViewChanged is false from here.
        /// </summary>
        private List<View> fullScreenViews = new List<View>();

        public event ViewChanged ViewChanged;

        public void Init()
        {
            _settingsViewModel = new SettingsViewModel();
            BildOnlineVisibility = Visibility.Visible;
            var sCon = new SystemCrawlerController(AbstractApplication.AppInformation, AbstractApplication.Log);

            // crawling runs on a worker task, but the calling thread waits for it to finish
            System.Threading.Tasks.Task UI_callback = System.Threading.Tasks.Task.Run(() =>
            {
                sCon.CrawlSystem();
                sCon.WriteAndSaveToJson();
            });

            // Any exception thrown by the crawl or the JSON write surfaces here wrapped in an
            // AggregateException, and the dashboard is not selected.
            UI_callback.Wait();

            ActualView = View.Dashboard;
        }

        public View ActualView
        {
            get => _actualView;
            private set
            {
                _actualView = value;
                // Listeners learn of every page change through this event, including the first one
                // made by Init.
                InvokeViewChanged(_actualView, fullScreenViews.Contains(_actualView), null);
            }
        }

        public SettingsViewModel SettingsViewModel => _settingsViewModel;

        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public RelayCommandGeneric<View> ShowPageCommand => _showPageCommand ?? (_showPageCommand =
                                                                 new RelayCommandGeneric<View>(view =>
                                                                 {
                                                                     ActualView = view;
                                                                 }));

        public Visibility BildOnlineVisibility
        {
            get => _bildOnlineVisibility;
            set => SetProperty(ref _bildOnlineVisibility, value);
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                InvokePropertyChanged();
            }
        }

        public void InvokeViewChanged(View view, bool fullscreen = false, object specifiedModel = null)
        {
            // With no subscribers nothing happens.
            ViewChanged?.Invoke(view, fullscreen, specifiedModel);
        }
    }
}
