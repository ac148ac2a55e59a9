/*
 * Acts as the central view switcher. Its constructor registers handlers on the shared mediator for
 * view-change, dialog and dimming tokens. Each handler turns a token plus an optional payload into
 * a ViewChanged event carrying the target view and that payload. Most switches also send
 * UpdateBreadcrumb, which NavigationPanelViewModel handles. LastView and ActualView record the
 * navigation position for ChangeToLastView, and EclipseWindowVisibility flips between Visible and
 * Collapsed on the Eclipse and Sunrise tokens.
 */
using System.Windows;
using System.Windows.Input;
using AbDefault;
using AbCommons.Commands;
using AbLog.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;
using AbCommons.ViewModels;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Models;
using FusionLogic;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    public class MainViewModel : BaseViewModel
    {
        #region Properties and Commands
        private IMediator mediator;

        /// <summary>
        /// Set from ActualView just before most switches, so ChangeToLastView can return there.
        /// </summary>
        private View _lastView;
        public View LastView
        {
            get => _lastView;
            set => SetProperty(ref _lastView, value);
        }

        /// <summary>
        /// Only ChangeView writes this; the scan and expert settings switches update LastView but
        /// leave ActualView as it was.
        /// </summary>
        private View _actualView;
        public View ActualView
        {
            get { return _actualView; }
            private set => SetProperty(ref _actualView, value);
        }

        /// <summary>
        /// Starts collapsed; the Eclipse token shows it and Sunrise hides it again.
        /// </summary>
        private Visibility _eclipseWindowVisibility = Visibility.Collapsed;

        public Visibility EclipseWindowVisibility
        {
            get => _eclipseWindowVisibility;
            set => SetProperty(ref _eclipseWindowVisibility, value);
        }

        public ICommand ToggleNavigationPanelCommand { get; set; }
        public ICommand ShutdownCommand { get; set; }
        public ICommand CancelShutdownCommand { get; set; }
        public ICommand CloseTutorialCommand { get; set; }

        #endregion

        public event ViewChanged ViewChanged;

        #region Constructor
        public MainViewModel()
        {
            mediator = Mediator.Instance;

            // Each token maps to one handler below; ChangeView is sent by
            // NavigationPanelViewModel, and ChangeToScanView by the folder selection and one-click
            // view models.
            mediator.Register(MediatorToken.ChangeView, ChangeView);
            mediator.Register(MediatorToken.ChangeToScanView, ChangetoScanViewWithSource);
            mediator.Register(MediatorToken.ChangeViewToExpertSettings, ChangeToExpertSettingsViewWithSource);
            mediator.Register(MediatorToken.ChangeToReportView, ChangeToReportView);
            mediator.Register(MediatorToken.ChangeToLastView, ChangeToLastView);
            mediator.Register(MediatorToken.ChangeToTrialExpiredView, ChangeToTrialView);
            mediator.Register(MediatorToken.Eclipse, EclipseWindow);
            mediator.Register(MediatorToken.Sunrise, SunriseWindow);

            ToggleNavigationPanelCommand = new RelayCommand(ToggleNavigationPanel);
            ShutdownCommand = new RelayCommand(ShutdownApplication);
            CancelShutdownCommand = new RelayCommand(CancelShutdownApplication);
            CloseTutorialCommand = new RelayCommand(obj => mediator.NotifyColleagues(MediatorToken.CloseTutorial));
        }
        #endregion

        #region Methods

        private void CancelShutdownApplication(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.CloseShutdownDialog);
        }

        private void ShutdownApplication(object obj)
        {
            // The process exit code is the ExitCode.Shutdowned value cast to int.
            Application.Current.Shutdown((int)ExitCode.Shutdowned);
        }

        private void EclipseWindow(object obj)
        {
            EclipseWindowVisibility = Visibility.Visible;
        }

        private void SunriseWindow(object obj)
        {
            EclipseWindowVisibility = Visibility.Collapsed;
        }

        private void ChangetoScanViewWithSource(object config)
        {
            LastView = ActualView;
            // This is an exact type match: a payload of any other type, a subclass included,
            // raises no event, and only LastView changes.
            if (config.GetType() == typeof(FusionConfiguration))
            {
                ViewChanged?.Invoke(View.Deduplication, (FusionConfiguration) config);
            }
        }

        private void ChangeToReportView(object analytics)
        {
            // Any payload other than an exact Analytics still opens the report view, just with a
            // null payload.
            if (analytics.GetType() == typeof(Analytics))
            {
                ViewChanged?.Invoke(View.Report, (Analytics)analytics);

            } else
            {
                ViewChanged?.Invoke(View.Report, null);
            }
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.Report);
        }

        private void ChangeToExpertSettingsViewWithSource(object source)
        {
            LastView = ActualView;
            // The breadcrumb notice carries View.Report, which NavigationPanelViewModel leaves
            // unhandled, so the breadcrumb keeps its previous text.
            if (source != null && source.GetType() == typeof(FusionConfiguration))
            {
                ViewChanged?.Invoke(View.ExpertSettings, source);
                mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.Report);
            }
        }

        private void ChangeToTrialView(object analytics)
        {
            if (analytics.GetType() == typeof(Analytics))
            {
                ViewChanged?.Invoke(View.TrialExpired, (Analytics)analytics);

            } else
            {
                ViewChanged?.Invoke(View.TrialExpired, null);
            }
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, View.TrialExpired);
        }

        private void ToggleNavigationPanel(object obj)
        {
            mediator.NotifyColleagues(MediatorToken.ToggleNavigationPanel);
        }

        private void ChangeView(object view)
        {
            LastView = ActualView;
            // ActualView is assigned before the type check, so the payload must be a View; e.g.
            // going from Folders to Settings leaves LastView = Folders and ActualView = Settings.
            ActualView = (View)view;
            if (view != null && view.GetType() == typeof(View))
            {
                ViewChanged?.Invoke((View)view, null);
            }
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, view);
        }

        private void ChangeToLastView(object obj)
        {
            // Replays LastView without swapping it with ActualView, so calling this twice in a row
            // shows the same view both times.
            if (LastView.GetType() == typeof(View))
            {
                ViewChanged?.Invoke((View)LastView, null);
                mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, LastView);
                return;
            }
        }

        #endregion
    }
}
