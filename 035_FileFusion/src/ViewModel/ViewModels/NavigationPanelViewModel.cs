/*
 * Keeps the navigation panel's breadcrumb text in step with the active view. MainViewModel sends
 * UpdateBreadcrumb with a View, and this class maps it to a localized resource string. The last
 * view received is stored, so a language change can re-read the same resource key in the new
 * language. ChangeViewCommand sends its parameter to MainViewModel through the ChangeView token,
 * which in turn sends UpdateBreadcrumb back here.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    public class NavigationPanelViewModel : BaseViewModel
    {
        private IMediator mediator;

        private string _breadcrumb;
        public string Breadcrumb
        {
            get { return _breadcrumb; }
            set
            {
                SetProperty(ref _breadcrumb, value);
            }
        }

        public ICommand ChangeViewCommand { get; set; }
        public ICommand ToggleNavigationPanelCommand { get; set; }

        /// <summary>
        /// Holds the last view passed to UpdateBreadcrumb; it is read again when the language
        /// changes.
        /// </summary>
        View currentView;

        public NavigationPanelViewModel()
        {
            // Subscribes to the application-wide language event; the handler re-runs
            // UpdateBreadcrumb with the stored view.
            AbstractApplication.Language.LanguageChanged += UpdateBreadcrumbAfterLanguageChanged;

            mediator = Mediator.Instance;

            mediator.Register(MediatorToken.UpdateBreadcrumb, UpdateBreadcrumb);
            ChangeViewCommand = new RelayCommand(ChangeView);
            // Starts on the one-click breadcrumb before any UpdateBreadcrumb arrives.
            Breadcrumb = (string)Application.Current.Resources["FileFusion.Navigation.Breadcrumb.OneClick"];
        }

        private void UpdateBreadcrumbAfterLanguageChanged(LanguageMeta newLanguage)
        {
            UpdateBreadcrumb(this.currentView);
        }

        private void UpdateBreadcrumb(object obj)
        {
            // Rejects null and anything whose exact type is not View by throwing, rather than
            // ignoring the message.
            if (obj == null)
            {
                throw new NullReferenceException("Targetview is not set.");
            }

            if (obj.GetType() != typeof(View))
            {
                throw new ArgumentException("Object is not the expected type of View");
            }

            // Stored before the switch, so even a view without its own breadcrumb becomes the one
            // re-read after a language change.
            currentView = (View) obj;
            switch ((View) obj)
            {
                case View.OneClick:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.OneClick"];
                        break;
                case View.Drives:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Drive"];
                        break;
                case View.Folders:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Folder"];
                        break;
                case View.Undo:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Undo"];
                        break;
                case View.TrialExpired:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.TrialExpired"];
                        break;
                case View.Settings:
                    Breadcrumb = (string) Application.Current.Resources["FileFusion.Navigation.Breadcrumb.Settings"];
                        break;
                // These views keep whatever breadcrumb was shown before, e.g. starting a scan from
                // Folders leaves the Folder text in place.
                case View.Deduplication:
                case View.Report:
                case View.ExpertSettings:
                        break;
            }
        }

        private void ToggleNavPanel(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.ToggleNavigationPanel);
        }

        private void ChangeView(object obj)
        {
            // The parameter must be a View, otherwise the cast throws.
            mediator.NotifyColleagues(MediatorToken.ChangeView, (View)obj);
        }
    }
}
