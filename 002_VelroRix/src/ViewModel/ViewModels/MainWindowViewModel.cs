using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using VelroRix.View.Windows;

namespace VelroRix.ViewModel.ViewModels
{
    /// <summary>
    /// Represents the main window view model.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the names of the views.
        /// </summary>
        public const string LoginView = "LoginView";
        /// <summary>
        /// These names are compared as strings against SelectedMainView and SelectedSubView, so the
        /// views must use the same values.
        /// </summary>
        public const string MainView = "MainView";
        public const string SettingsView = "SettingsView";
        public const string ProgramSubView = "ProgramView";

        /// <summary>
        /// Contains the agent base view model.
        /// </summary>
        private readonly AgentBaseViewModel _agentBaseViewModel;

        /// <summary>
        /// The command to toggle the login mask
        /// </summary>
        public ICommand ToggleLoginMaskCommand { get; set; }

        /// <summary>
        /// The toggle settings command.
        /// </summary>
        public ICommand ToggleSettingsCommand { get; set; }

        /// <summary>
        /// The open help command.
        /// </summary>
        public ICommand OpenHelpCommand { get; set; }

        /// <summary>
        /// The close command.
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// The close popup command
        /// </summary>
        public ICommand ClosePopupCommand { get; set; }

        /// <summary>
        /// Navigates to a view.
        /// </summary>
        public ICommand ShowViewCommand { get; set; }

        /// <summary>
        /// Contains the selected main view.
        /// </summary>
        private string _selectedMainView;

        /// <summary>
        /// Gets or sets the selected main view.
        /// </summary>
        public string SelectedMainView
        {
            get => _selectedMainView;
            set
            {
                // Leaving the login view clears any login error, so it is not shown when the login
                // view is opened again.
                if (LoginView.Equals(_selectedMainView) && !LoginView.Equals(value))
                {
                    _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = null;
                }
                _selectedMainView = value;
                InvokePropertyChanged(nameof(SelectedMainView));
            }
        }

        /// <summary>
        /// Contains the selected sub view.
        /// </summary>
        private string _selectedSubView;

        /// <summary>
        /// Gets or sets the selected sub view.
        /// </summary>
        public string SelectedSubView 
        {
            get => _selectedSubView;
            set
            {
                _selectedSubView = value;
                InvokePropertyChanged(nameof(SelectedSubView));
            }
        }

        /// <summary>
        /// Contains an error message.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                InvokePropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the debug mode is activated.
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// The main and settings toggles and the login and logout flows return to this view.
        /// </summary>
        public string DefaultMainView = MainView;

        public string DefaultSubView = ProgramSubView;

        public MainWindowViewModel(AgentBaseViewModel agentBaseViewModel)
        {
            _agentBaseViewModel = agentBaseViewModel;
            OpenHelpCommand = new RelayCommand(OpenHelp);
            ToggleLoginMaskCommand = new RelayCommand(ToggleLoginMask);
            ToggleSettingsCommand = new RelayCommand(ToggleSettings);
            CloseCommand = new RelayCommand(Close);
            ClosePopupCommand = new RelayCommand(ClosePopup);
            ShowViewCommand = new RelayCommand(ShowView);
            // Set after the commands exist; at this point _selectedMainView is null, so the login
            // error check does nothing.
            SelectedMainView = DefaultMainView;
            SelectedSubView = DefaultSubView;
        }

        /// <summary>
        /// Opens the help page.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void OpenHelp(object obj)
        {
            InternetHelper.OpenUrl("https://support.vendor.example/");
        }

        /// <summary>
        /// Toggles the settings.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void ToggleSettings(object obj)
        {
            // Opening settings from any view, including login, replaces it; toggling again goes to
            // the default view, not the previous one.
            SelectedMainView = SelectedMainView != SettingsView ? SettingsView : DefaultMainView;
        }

        /// <summary>
        /// Toggles the login mask.
        /// </summary>
        /// <param name="obj">The paramter.</param>
        private void ToggleLoginMask(object obj)
        {
            SelectedMainView = SelectedMainView != LoginView ? LoginView : DefaultMainView;
        }

        /// <summary>
        /// Closes the main window.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private static void Close(object obj)
        {
            MainWindow.Instance.HideWindow();
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void ClosePopup(object obj)
        {
            // Clearing the selected item is what closes the popup.
            _agentBaseViewModel.SoftwareViewModel.SelectedBaseItemViewModel = null;
        }

        /// <summary>
        /// Shows the specified view.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void ShowView(object obj)
        {
            // Non-string parameters are ignored and the sub view stays unchanged.
            if (obj is string viewName)
            {
                SelectedSubView = viewName;
            }
        }
    }
}
