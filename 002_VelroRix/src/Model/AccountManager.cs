/*
 * Keeps track of the logged-in customer and that customer's licenses, and stores the customer in a
 * password-protected zipped XML file in the application's local data folder. The constructor reads
 * that file. If a customer is found, the data hub checks its token, either right away or once the
 * data hub signals that it is initialized, and the licenses are loaded; if no customer is found or
 * the token is not valid, the file is deleted. Either path ends by setting the static Initialized
 * flag and raising OnInitialized. Login authenticates, saves the customer and fetches licenses,
 * and Logout clears both.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelroRix.Helper;
using VelroRix.Model.DataHub;
using AbCommons.Helper;
using AbLog.Interfaces;
using AbZip.Serialization;
using License = VelroRix.Model.DataHub.License;

namespace VelroRix.Model
{
    public class AccountManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is shared by all instances; it is set at the end of whichever constructor
        /// path finishes the stored-customer check.
        /// </summary>
        public static bool Initialized = false;
        public static event EventHandler OnInitialized;
        public event EventHandler LicensesChanged;

        /// <summary>
        /// Name of the zip file in the local app data folder; LocalCustomerFileName is the entry
        /// inside it that holds the serialized Customer.
        /// </summary>
        private const string LocalCustomerZipFileName = ".user";
        private const string LocalCustomerFileName = "user";
        /// <summary>
        /// Passed to both the read call and the save call, so both must use the same value.
        /// </summary>
        private const string Password = "PLACEHOLDER_PASSWORD";

        private readonly IAbLog _log;
        private readonly AbCommons.Models.AppInformation _appInformation;
        private readonly DataHubManager _dataHubManager;

        /// <summary>
        /// Replaced on every Login, so CancelLogin only reaches the source created by the most
        /// recent Login.
        /// </summary>
        private CancellationTokenSource _authCancellationTokenSource;

        private ObservableCollection<License> _licenses;
        public ObservableCollection<License> Licenses
        {
            get => _licenses;
            set
            {
                _licenses = value;
                OnPropertyChanged("Licenses");
            }
        }

        private Customer _customer;
        public Customer Customer
        {
            get => _customer;
            // LoggedIn is computed from Customer, so the setter raises a change for it too.
            set
            {
                _customer = value;
                OnPropertyChanged("Customer");
                OnPropertyChanged("LoggedIn");
            }
        }
        public bool LoggedIn
        {
            get => Customer != null;
        }

        public AccountManager(AbCommons.Models.AppInformation appInformation, DataHubManager dataHubManager, IAbLog log)
        {
            _appInformation = appInformation;
            _dataHubManager = dataHubManager;
            _log = log;

            TimeLogger.StartComponent(nameof(AccountManager));
            // The stored customer is read synchronously while the manager is being constructed.
            var storedCustomer = ReadStoredCustomer();
            if (storedCustomer != null)
            {
                if (DataHubManager.Initialized)
                    InitLicenses(App.DataHubManager, storedCustomer);
                else
                {
                    // When the data hub is not ready yet, the check waits for its static
                    // OnInitialized event; a sender that is not a DataHubManager is ignored.
                    DataHubManager.OnInitialized += delegate (object sender, EventArgs args)
                    {
                        if (!(sender is DataHubManager dataHubManagerArgs))
                            return;

                        InitLicenses(dataHubManagerArgs, storedCustomer);
                    };
                }
            }
            else
            {
                // No stored customer: Customer is set to null and any leftover file is deleted
                // before initialization is signalled.
                InvalidateStoredCustomer();
                _log?.Info("AccountManager initialised! (No login)");

                Initialized = true;
                TimeLogger.ComponentFinished(nameof(AccountManager), DateTime.Now);
                OnInitialized?.Invoke(this, null);
            }
        }

        /// <summary>
        /// When dhm is null, isTokenValid stays false, so a null manager takes the invalid-login
        /// path and the stored file is deleted.
        /// </summary>
        private void InitLicenses(DataHubManager dhm, Customer customer)
        {
            var isTokenValid = false;
            if (dhm != null)
            {
                isTokenValid = dhm.IsTokenValid(customer);
            }

            if (isTokenValid)
            {
                Customer = customer;
                var licenses = dhm.GetLicenses(Customer);
                Licenses = new ObservableCollection<License>(licenses);
                // Raised with a null sender and null args, as in Login and Logout.
                LicensesChanged?.Invoke(null, null);
                _log?.Info("AccountManager initialised! (Valid login)");
            }
            else
            {
                InvalidateStoredCustomer();
                _log?.Info("AccountManager initialised! (Invalid login)");
            }

            // Runs for both valid and invalid tokens, so subscribers to OnInitialized get a call
            // once the stored customer has been checked.
            Initialized = true;
            TimeLogger.ComponentFinished(nameof(AccountManager), DateTime.Now);
            OnInitialized?.Invoke(this, null);
        }

        /// <summary>
        /// Returns the first item of the tuple from Auth; results other than the three handled
        /// cases leave Customer and Licenses unchanged.
        /// </summary>
        public async Task<LoginResult> Login(string username, string password)
        {
            _authCancellationTokenSource = new CancellationTokenSource();
            var result = await _dataHubManager.Auth(username, password, _authCancellationTokenSource);

            switch (result.Item1)
            {
                case LoginResult.ServerNotReachable:
                case LoginResult.Offline:
                    _dataHubManager.UpdateOnlineStatus();
                    break;

                // Only these four fields are copied from the auth result. Licenses are then
                // fetched with the same cancellation source, so CancelLogin can also stop that
                // second request.
                case LoginResult.Successful:
                    // Save customer
                    Customer = new Customer()
                    {
                        CustomerId = result.Item2.CustomerId,
                        FirstName = result.Item2.FirstName,
                        LastName = result.Item2.LastName,
                        UserToken = result.Item2.UserToken
                    };

                    // A failed save is only logged; the login still counts as successful for this
                    // session.
                    if (!SaveStoredCustomer())
                        _log?.Error("Login #1");

                    // Load licenses
                    var licensesResult = await _dataHubManager.GetLicensesAsync(Customer, _authCancellationTokenSource);
                    Licenses = new ObservableCollection<License>(licensesResult);

                    LicensesChanged?.Invoke(null, null);
                    break;
            }

            return result.Item1;
        }

        /// <summary>
        /// Does nothing if Login has never been called.
        /// </summary>
        public void CancelLogin()
        {
            _authCancellationTokenSource?.Cancel();
        }

        public void Logout()
        {
            // Licenses becomes null rather than empty, so LicensesChanged handlers and bindings
            // must accept null.
            Licenses = null;
            InvalidateStoredCustomer();
            LicensesChanged?.Invoke(null, null);
            _log?.Info("Logout complete");
        }

        private Customer ReadStoredCustomer()
        {
            // The "as" cast gives null if the deserialized object is not a Customer, and the
            // constructor then treats it as "no login".
            var val = ZipedXmlSerializationHelper.DeserializeFromFileInZip(typeof(Customer),
                LocalCustomerFileName, GetCustomerFileFullPath(),
                Password) as Customer;

            return val;
        }

        private bool SaveStoredCustomer()
        {
            // Returns the helper's result; Login only logs it when it is false.
            return ZipedXmlSerializationHelper.SerializeToFileInZip(Customer, LocalCustomerFileName, GetCustomerFileFullPath(), Password);
        }

        private void InvalidateStoredCustomer()
        {
            // Setting Customer to null raises Customer and LoggedIn notifications. File.Delete
            // does not throw when the file does not exist.
            Customer = null;
            System.IO.File.Delete(GetCustomerFileFullPath());
        }

        private string GetCustomerFileFullPath()
        {
            return System.IO.Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation), LocalCustomerZipFileName);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given; the setters here
        /// pass it explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
