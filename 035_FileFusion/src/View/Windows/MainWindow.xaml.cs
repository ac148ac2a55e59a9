using System.Windows;
using FileFusion.Model.Mediator;
using FileFusion.View.Views;
using FileFusion.ViewModel.ViewModels;
using FusionLogic.Models;

namespace FileFusion.View.Windows
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    /// The shell: shows the screen that MainViewModel.ViewChanged names, with its view model, and answers the
    /// navigation, shutdown and tutorial messages of the screens.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly IMediator mediator = Mediator.Instance;

        public MainWindow()
        {
            InitializeComponent();
            ((MainViewModel)DataContext).ViewChanged += ChangeView;

            mediator.Register(MediatorToken.HideNavigation, HideNavigation);
            mediator.Register(MediatorToken.ShowNavigation, ShowNavigation);
            mediator.Register(MediatorToken.ToggleNavigationPanel, ToggleNavigation);
            mediator.Register(MediatorToken.LockNavigation, LockNavigation);
            mediator.Register(MediatorToken.UnlockNavigation, UnlockNavigation);
            mediator.Register(MediatorToken.RaiseShutdownDialog, RaiseShutdownDialog);
            mediator.Register(MediatorToken.CloseShutdownDialog, CloseShutdownDialog);
            mediator.Register(MediatorToken.OpenTutorial, OpenTutorial);
            mediator.Register(MediatorToken.CloseTutorial, CloseTutorial);
            tutorial.Visibility = App.Settings.ShowTutorial ? Visibility.Visible : Visibility.Collapsed;

            mediator.NotifyColleagues(MediatorToken.ChangeView, View.OneClick);
        }

        private void ChangeView(View view, object parameter)
        {
            switch (view)
            {
                case View.OneClick:
                    Show(new OneClickView(), new OneClickViewModel());
                    break;
                case View.Drives:
                    Show(new DriveSelectionView(), null);
                    break;
                case View.Folders:
                    Show(new FolderSelectionView(), new FolderSelectionViewModel());
                    break;
                case View.Deduplication:
                    Show(new DeduplicationView(), new DeduplicationViewModel((FusionConfiguration)parameter));
                    break;
                case View.Report:
                    Show(new ReportView(), new ReportViewModel((Analytics)parameter));
                    break;
                case View.Undo:
                    Show(new UndoView(), new UndoViewModel());
                    break;
                case View.ExpertSettings when App.Settings.CBActivated:
                    Show(new ExpertSettings(), new ExpertSettingsViewModel((FusionConfiguration)parameter));
                    break;
                case View.ExpertSettings:
                case View.TrialExpertSettings:
                    Show(new TrialExpertSettings(), new TrialExpertSettingsViewModel());
                    break;
                case View.Settings:
                    Show(new SettingsView(), new SettingsViewModel());
                    break;
                case View.TrialExpired:
                    Show(new TrialExpiredView(), new TrialExpiredViewModel((Analytics)parameter));
                    break;
            }
        }

        private void Show(FrameworkElement view, object viewModel)
        {
            view.DataContext = viewModel;
            content.Content = view;
        }

        private void HideNavigation(object obj)
        {
            navigation.Visibility = Visibility.Collapsed;
        }

        private void ShowNavigation(object obj)
        {
            navigation.Visibility = Visibility.Visible;
        }

        private void ToggleNavigation(object obj)
        {
            navigation.Visibility = navigation.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void LockNavigation(object obj)
        {
            toggleButton.IsEnabled = false;
            navigation.IsEnabled = false;
        }

        private void UnlockNavigation(object obj)
        {
            toggleButton.IsEnabled = true;
            navigation.IsEnabled = true;
        }

        private void RaiseShutdownDialog(object obj)
        {
            shutdownDialog.Visibility = Visibility.Visible;
        }

        private void CloseShutdownDialog(object obj)
        {
            shutdownDialog.Visibility = Visibility.Collapsed;
        }

        private void OpenTutorial(object obj)
        {
            tutorial.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the tutorial and saves that it is not to be shown at the next start.
        /// </summary>
        private void CloseTutorial(object obj)
        {
            tutorial.Visibility = Visibility.Collapsed;
            App.Settings.ShowTutorial = false;
            App.Settings.Save();
        }
    }
}
