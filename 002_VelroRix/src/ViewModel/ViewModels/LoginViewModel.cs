using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using VelroRix.Model;
using VelroRix.View.Views;

namespace VelroRix.ViewModel.ViewModels
{
    /// <summary>
    /// Represents the login view model.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Contains the agent base view model.
        /// </summary>
        private readonly AgentBaseViewModel _agentBaseViewModel;

        /// <summary>
        /// Indicates whether the progress bar is shown.
        /// </summary>
        private bool _showProgressBar = false;

        /// <summary>
        /// Contains the username.
        /// </summary>
        private string _username;

        /// <summary>
        /// Contains the password.
        /// </summary>
        private string _password;

        /// <summary>
        /// Contains a command that executes the login.
        /// </summary>
        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// Contains a command that cancels the login.
        /// </summary>
        public ICommand CancelLoginCommand { get; set; }

        /// <summary>
        /// Contains a command that executes the logout.
        /// </summary>
        public ICommand LogoutCommand { get; set; }

        /// <summary>
        /// Contains a command that opens the forgot password website.
        /// </summary>
        public ICommand ForgotPasswordCommand { get; set; }

        /// <summary>
        /// Contains a command that sets the focus of the password box.
        /// </summary>
        public ICommand SetFocusOnPasswordCommand { get; set; }

        /// <summary>
        /// Returns a value indicating wheter a user is logged in.
        /// </summary>
        public bool LoggedIn => App.AccountManager.LoggedIn;

        /// <summary>
        /// Returns the account.
        /// </summary>
        public Customer Customer => App.AccountManager.Customer;

        /// <summary>
        /// Returns the full name of the logged in user.
        /// </summary>
        public string FullName => App.AccountManager?.Customer?.FullName;

        /// <summary>
        /// Returns the customer id of the logged in user.
        /// </summary>
        public string CustomerId => App.AccountManager?.Customer?.CustomerId;

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                InvokePropertyChanged(nameof(Username));
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                InvokePropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the progress bar should be shown.
        /// </summary>
        public bool ShowProgressBar
        {
            get => _showProgressBar;
            set
            {
                _showProgressBar = value;
                InvokePropertyChanged(nameof(ShowProgressBar));
            }
        }

        /// <summary>
        /// Gives the greeting text.
        /// </summary>
        public string LoginGreeting
        {
            get
            {
                if (!LoggedIn)
                {
                    return "";
                }
                // The greeting is a format string whose {0} placeholder receives the customer's
                // full name; an empty or missing translation yields an empty greeting rather than
                // a format call on it.
                var result = AbstractApplication.Language.GetTranslation("VelroRix", "Agent.Login.Hello");
                if (string.IsNullOrWhiteSpace(result))
                {
                    return "";
                }
                // Customer is read without a null check here, so this relies on a logged-in
                // account always having a customer.
                return string.Format(result, Customer.FullName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        public LoginViewModel(AgentBaseViewModel agentBaseViewModel)
        {
            _agentBaseViewModel = agentBaseViewModel;
            ForgotPasswordCommand = new RelayCommand(ForgotPassword);
            LoginCommand = new RelayCommand(Login);
            CancelLoginCommand = new RelayCommand(CancelLogin);
            LogoutCommand = new RelayCommand(Logout);
            SetFocusOnPasswordCommand = new RelayCommand(SetFocusOnPassword);
            // Forwards the account manager's changes under this view model's property names so
            // bindings on LoggedIn, FullName, LoginGreeting and CustomerId refresh; a Customer
            // change alone updates the three derived texts.
            App.AccountManager.PropertyChanged += (sender, e) =>
            {
                // Equals is called on the property name, so a PropertyChanged raised with a null
                // name would throw here.
                if(e.PropertyName.Equals(nameof(LoggedIn)))
                {
                    InvokePropertyChanged(nameof(LoggedIn));
                }
                if(e.PropertyName.Equals(nameof(Customer)))
                {
                    InvokePropertyChanged(nameof(FullName));
                    InvokePropertyChanged(nameof(LoginGreeting));
                    InvokePropertyChanged(nameof(CustomerId));
                }
            };
        }

        /// <summary>
        /// Opens the forgot password website.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private static void ForgotPassword(object obj)
        {
            // The German page is chosen only when German is the selected language; every other
            // language gets the English page.
            InternetHelper.OpenUrl(AbstractApplication.Language.IsGermanSelected
                ? "https://www.vendor.example/de/passwort_vergessen"
                : "https://www.vendor.example/en/password_forget");
        }

        /// <summary>
        /// Sets the password focus.
        /// </summary>
        /// <param name="obj"></param>
        private static void SetFocusOnPassword(object obj)
        {
            (obj as LoginView)?.PasswordTextControl.Focus();
        }


        /// <summary>
        /// Executes the login.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private async void Login(object obj)
        {
            // Empty or whitespace-only credentials never reach the account manager and no progress
            // bar is shown.
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = "Agent.Warning.NoCredentials";
                return;
            }
            ShowProgressBar = true;
            // Being async void, any exception from Login escapes to the dispatcher and the
            // progress bar stays visible.
            var loginResult = await App.AccountManager.Login(Username, Password);
            switch (loginResult)
            {
                case LoginResult.WrongCredentials:
                    {
                        // Credential, cancel and server messages are only shown while online;
                        // offline, the previous message is left as it was.
                        if(App.DataHubManager.IsOnline)
                        {
                            _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = "Agent.Warning.WrongCredentials";
                        }
                    } break;
                case LoginResult.Cancelled:
                    {
                        if (App.DataHubManager.IsOnline)
                        {
                            _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = "Agent.Warning.LoginCancelled";
                        }
                    }
                    break;
                case LoginResult.ServerNotReachable:
                case LoginResult.Offline:
                    {
                        if (App.DataHubManager.IsOnline)
                        {
                            _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = "Agent.Warning.LoginServerNotReachable";
                        }

                        // Keeps the progress bar visible for one more second on server or offline
                        // failures before it is hidden.
                        await System.Threading.Tasks.Task.Delay(1000);
                    }
                    break;
                case LoginResult.Successful:
                    {
                        // On success the error and both fields are cleared before switching to the
                        // default main view, so the login screen never shows the old credentials.
                        _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = null;
                        Username = null;
                        Password = null;
                        _agentBaseViewModel.MainWindowViewModel.SelectedMainView = _agentBaseViewModel.MainWindowViewModel.DefaultMainView;
                    }
                    break;
                // Any other result, including values added later, shows the generic login error.
                default:
                    {
                        _agentBaseViewModel.ErrorViewModel.LoginErrorMessage = "Agent.Warning.LoginError";
                    } break;
            }
            // Reached after every outcome except the empty-credentials return.
            ShowProgressBar = false;
        }

        /// <summary>
        /// Cancels the login.
        /// </summary>
        /// <param name="obj">The paramter.</param>
        private static void CancelLogin(object obj)
        {
            App.AccountManager.CancelLogin();
        }

        /// <summary>
        /// Executes the logout.
        /// </summary>
        /// <param name="obj">The parameter.</param>
        private void Logout(object obj)
        {
            App.AccountManager.Logout();
            // After logout the user is sent back to the default main view.
            _agentBaseViewModel.MainWindowViewModel.SelectedMainView = _agentBaseViewModel.MainWindowViewModel.DefaultMainView;
        }
    }
}
