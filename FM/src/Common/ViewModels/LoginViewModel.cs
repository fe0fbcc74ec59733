/*
 * Drives a login screen in two stages. First, LoadCustomer turns a customer number into an
 * account, builds the service endpoint from it, stores that endpoint in UserData and WS, and loads
 * instance settings, which ends in CustomerLoaded. Second, PerformLogin sends the e-mail and
 * password for an auth token, signs in to the service with that token, fills the user cache, and
 * raises LoginCredentialsAccepted and then LoginComplete. IsBusy is set before each asynchronous
 * call and cleared in every callback, and the computed "enabled" properties are re-announced when
 * it or their inputs change. A separate flow requests a password reset and reports every outcome
 * through ForgotPasswordChanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using CalbedexID.ClientLib.Portable;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Service;
using Xamarin.Forms;
using static Common.Utilities.CalbedexUtil;

namespace FM.Common.ViewModels
{
    public partial class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// LoginFailed carries text that DispatchLoginFailed may replace, and ForgotPasswordChanged
        /// carries every status message of the reset flow, success included.
        /// </summary>
        public event EventHandler LoginComplete;
        public event EventHandler LoginCredentialsAccepted;
        public event EventHandler<string> LoginFailed;
        public event EventHandler<string> AccountFailed;
        public event EventHandler CustomerLoaded;
        public event EventHandler<string> ForgotPasswordChanged;
        public event EventHandler ExternalLoginClicked;

        private ICommand _LoginCommand;
        private ICommand _ForgotPasswordCommand;
        private ICommand _ClearCustomerCommand;
        private ICommand _ExternalLoginCommand;
        private ICommand _LoadCustomerCommand;
        private string _CustomerNumberPlaceholder;
        private string _EmailPlaceholder;
        private string _PasswordPlaceholder;
        private string _LoginPlaceholder;
        private string _ContinuePlaceholder;
        private string _ChangeCustomerNumberLabel;
        private string _ForgotPasswordLabel;
        private string _Email;
        private string _Password;
        /// <summary>
        /// Starts on the default logo file and starts visible, until the view changes them.
        /// </summary>
        private string _LogoFile = "AppLogo.png";
        private bool _ShowLogo = true;
        private bool _CustomerHasBeenLoaded = false;
        private string _CustomerNumber;

        /// <summary>
        /// The command setters are private and raise a change only when a different instance is
        /// assigned; the constructor assigns each command once.
        /// </summary>
        public ICommand LoginCommand
        {
            get { return _LoginCommand; }
            private set
            {
                if (object.Equals(_LoginCommand, value))
                    return;
                _LoginCommand = value;
                OnPropertyChanged("LoginCommand");
            }
        }

        public ICommand ForgotPasswordCommand
        {
            get { return _ForgotPasswordCommand; }
            private set
            {
                if (object.Equals(_ForgotPasswordCommand, value))
                    return;
                _ForgotPasswordCommand = value;
                OnPropertyChanged("ForgotPasswordCommand");
            }
        }

        public ICommand ClearCustomerCommand
        {
            get { return _ClearCustomerCommand; }
            private set
            {
                if (object.Equals(_ClearCustomerCommand, value))
                    return;
                _ClearCustomerCommand = value;
                OnPropertyChanged("ClearCustomerCommand");
            }
        }

        public ICommand ExternalLoginCommand
        {
            get { return _ExternalLoginCommand; }
            private set
            {
                if (object.Equals(_ExternalLoginCommand, value))
                    return;
                _ExternalLoginCommand = value;
                OnPropertyChanged("ExternalLoginCommand");
            }
        }

        public ICommand LoadCustomerCommand
        {
            get { return _LoadCustomerCommand; }
            private set
            {
                if (object.Equals(_LoadCustomerCommand, value))
                    return;
                _LoadCustomerCommand = value;
                OnPropertyChanged("LoadCustomerCommand");
            }
        }

        /// <summary>
        /// These text properties are filled by UpdateLanguage with translated strings.
        /// </summary>
        public string CustomerNumberPlaceholder
        {
            get { return _CustomerNumberPlaceholder; }
            set
            {
                if (string.Equals(_CustomerNumberPlaceholder, value, System.StringComparison.Ordinal))
                    return;
                _CustomerNumberPlaceholder = value;
                OnPropertyChanged("CustomerNumberPlaceholder");
            }
        }

        public string EmailPlaceholder
        {
            get { return _EmailPlaceholder; }
            set
            {
                if (string.Equals(_EmailPlaceholder, value, System.StringComparison.Ordinal))
                    return;
                _EmailPlaceholder = value;
                OnPropertyChanged("EmailPlaceholder");
            }
        }

        public string PasswordPlaceholder
        {
            get { return _PasswordPlaceholder; }
            set
            {
                if (string.Equals(_PasswordPlaceholder, value, System.StringComparison.Ordinal))
                    return;
                _PasswordPlaceholder = value;
                OnPropertyChanged("PasswordPlaceholder");
            }
        }

        public string LoginPlaceholder
        {
            get { return _LoginPlaceholder; }
            set
            {
                if (string.Equals(_LoginPlaceholder, value, System.StringComparison.Ordinal))
                    return;
                _LoginPlaceholder = value;
                OnPropertyChanged("LoginPlaceholder");
            }
        }

        public string ContinuePlaceholder
        {
            get { return _ContinuePlaceholder; }
            set
            {
                if (string.Equals(_ContinuePlaceholder, value, System.StringComparison.Ordinal))
                    return;
                _ContinuePlaceholder = value;
                OnPropertyChanged("ContinuePlaceholder");
            }
        }

        public string ChangeCustomerNumberLabel
        {
            get { return _ChangeCustomerNumberLabel; }
            set
            {
                if (string.Equals(_ChangeCustomerNumberLabel, value, System.StringComparison.Ordinal))
                    return;
                _ChangeCustomerNumberLabel = value;
                OnPropertyChanged("ChangeCustomerNumberLabel");
            }
        }

        public string ForgotPasswordLabel
        {
            get { return _ForgotPasswordLabel; }
            set
            {
                if (string.Equals(_ForgotPasswordLabel, value, System.StringComparison.Ordinal))
                    return;
                _ForgotPasswordLabel = value;
                OnPropertyChanged("ForgotPasswordLabel");
            }
        }

        /// <summary>
        /// IsValidEmail and LoginEnabled have no backing fields and are computed from Email, so
        /// they are re-announced here whenever it changes.
        /// </summary>
        public string Email
        {
            get { return _Email; }
            set
            {
                if (string.Equals(_Email, value, System.StringComparison.Ordinal))
                    return;
                _Email = value;
                OnPropertyChanged("Email");
                OnPropertyChanged("LoginEnabled");
                OnPropertyChanged("IsValidEmail");
            }
        }

        /// <summary>
        /// This is a loose check: the text must not be blank and must contain "@" and "." anywhere.
        /// For example, "a.b@c" passes and "user@host" fails.
        /// </summary>
        public bool IsValidEmail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Email))
                    return false;

                return Email.Contains("@") && Email.Contains(".");
            }
        }

        /// <summary>
        /// LoginEnabled reads Password, so it is re-announced whenever the password changes.
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set
            {
                if (string.Equals(_Password, value, System.StringComparison.Ordinal))
                    return;
                _Password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("LoginEnabled");
            }
        }

        public string LogoFile
        {
            get { return _LogoFile; }
            set
            {
                if (string.Equals(_LogoFile, value, System.StringComparison.Ordinal))
                    return;
                _LogoFile = value;
                OnPropertyChanged("LogoFile");
            }
        }

        public bool ShowLogo
        {
            get { return _ShowLogo; }
            set
            {
                if (_ShowLogo == value)
                    return;
                _ShowLogo = value;
                OnPropertyChanged("ShowLogo");
            }
        }

        /// <summary>
        /// Computed on each read and re-announced by the Email, Password and CustomerNumber setters
        /// and by OnIsBusyChanged. IsNullOrEmpty lets a lone space count as filled, and a busy
        /// state blocks a second login while one is running.
        /// </summary>
        public bool LoginEnabled
        {
            get { return !IsBusy && !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password); }
        }

        /// <summary>
        /// After a customer is loaded, the button shows a close icon, because LoadCustomer then
        /// clears the customer instead of loading one. Otherwise it shows a forward arrow.
        /// </summary>
        public ImageSource LoadCustomerButtonLogo
        {
            get
            {
                return CustomerHasBeenLoaded ?
                    (ImageSource)"Close_36dp.png" :
                    (ImageSource)"NavigateForward.png";
            }
        }
        /// <summary>
        /// The button icon and CustomerNumberEnabled both depend on this flag, so both are
        /// re-announced with it.
        /// </summary>
        public bool CustomerHasBeenLoaded
        {
            get { return _CustomerHasBeenLoaded; }
            set
            {
                if (value == _CustomerHasBeenLoaded)
                    return;

                _CustomerHasBeenLoaded = value;
                OnPropertyChanged("CustomerHasBeenLoaded");
                OnPropertyChanged("LoadCustomerButtonLogo");
                OnPropertyChanged("CustomerNumberEnabled");
            }
        }

        /// <summary>
        /// Whitespace-only input counts as empty, so "   " keeps the load button disabled.
        /// </summary>
        public bool LoadCustomerEnabled
        {
            get { return !string.IsNullOrWhiteSpace(CustomerNumber); }
        }
        public string CustomerNumber
        {
            get { return _CustomerNumber; }
            set
            {
                if (string.Equals(_CustomerNumber, value, System.StringComparison.Ordinal))
                    return;
                _CustomerNumber = value;
                OnPropertyChanged("CustomerNumber");
                OnPropertyChanged("LoginEnabled");
                OnPropertyChanged("LoadCustomerEnabled");
            }
        }
        /// <summary>
        /// The number field is locked while a call is running and after a customer has loaded,
        /// until ClearCustomer resets the flag.
        /// </summary>
        public bool CustomerNumberEnabled
        {
            get { return !IsBusy && !CustomerHasBeenLoaded; }
        }
        /// <summary>
        /// These three values are read each time from the shared instance settings;
        /// OnConfigSettingsLoaded re-announces them after it overwrites those settings.
        /// </summary>
        public string ExternalLoginButtonText
        {
            get { return CyvaNixSettings.Instance.ExternalLoginButtonText; }
        }

        public string ExternalLoginText
        {
            get { return CyvaNixSettings.Instance.ExternalLoginText; }
        }

        public bool ShowExternalLogin
        {
            get { return CyvaNixSettings.Instance.HasExternalLogin; }
        }
        /// <summary>
        /// Settings must load before the last line reads UserData.CustomerID, so the stored
        /// customer number is prefilled. Each command is created once here.
        /// </summary>
        public LoginViewModel()
        {
            UpdateLanguage();
            UserData.LoadSettings();
            LoginCommand = new Command(PerformLogin);
            ForgotPasswordCommand = new Command(ForgotPassword);
            LoadCustomerCommand = new Command(LoadCustomer);
            ClearCustomerCommand = new Command(ClearCustomer);

            // The external login command only raises the event; it changes no state of its own.
            ExternalLoginCommand = new Command(() => 
            {
                ExternalLoginClicked?.Invoke(this, null);
            });

            CustomerNumber = UserData.CustomerID;
        }
        /// <summary>
        /// LoginEnabled and CustomerNumberEnabled both read IsBusy, so they are refreshed whenever
        /// the busy flag flips.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            OnPropertyChanged("LoginEnabled");
            OnPropertyChanged("CustomerNumberEnabled");
        }
        /// <summary>
        /// Resets only the view state; UserData.CustomerID and the stored endpoint keep the
        /// previous customer until the next load.
        /// </summary>
        private void ClearCustomer()
        {
            CustomerNumber = "";
            CustomerHasBeenLoaded = false;
        }
        /// <summary>
        /// The guards run in order: internet access, the version check, a non-blank number, and
        /// finally the toggle, where a second press on a loaded customer clears it. Only then does
        /// the account lookup start, which leads on to the endpoint setup and the settings load.
        /// </summary>
        public void LoadCustomer()
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                IsBusy = false;
                DispatchLoginFailed(L.T("No internet connection"));
                return;
            }

            // When the version check forbids login, it is forced to run again and the method
            // returns without a message and without touching IsBusy.
            if (!VersionCheck.Instance.CanLogin)
            {
                VersionCheck.Instance.ForceCheck();
                return;
            }

            if (!LoadCustomerEnabled)
                return;

            if (CustomerHasBeenLoaded)
            {
                ClearCustomer();
                return;
            }

            IsBusy = true;
            // The number is lower-cased and trimmed, so " ABC " becomes "abc". The earlier
            // LoadCustomerEnabled guard means it is not null here.
            var customerId = CustomerNumber?.ToLower().Trim();

            // Two specific numbers are stored as the customer ID "dev". The local customerId keeps
            // the typed value, which the switch below still needs.
            if (customerId == "anna" || customerId == "bruno")
                UserData.CustomerID = "dev";
            else
                UserData.CustomerID = customerId;

            var accountService = new AccountService();

            accountService.BeginGetAccountInformation(UserData.CustomerID,
                (e, x) =>
                {
                    // A failed lookup clears the busy flag and reports the exception message,
                    // which DispatchLoginFailed replaces with "No connection" if the device is
                    // offline.
                    IsBusy = false;
                    DispatchLoginFailed(e.Message);
                },
                account =>
                {
                    if (account == null)
                    {
                        IsBusy = false;
                        DispatchLoginFailed(L.T("Customer number not recognized."));
                        return;
                    }

                    // For the same two numbers, the base URL has one exact host and port swapped
                    // for another fixed one. Other URLs, or URLs without that substring, pass
                    // through unchanged.
                    var url = account.BaseUrl;

                    switch (customerId)
                    {
                        case "anna":
                            url = url.Replace("localhost:51856", "192.168.1.117:45455");
                            break;
                        case "bruno":
                            url = url.Replace("localhost:51856", "192.168.1.126:45455");
                            break;
                        default:
                            break;
                    }

                    // The comparison ignores case, so "True" and "TRUE" both count. A missing key
                    // or a null value gives false. For example, a base URL ending ".../app"
                    // becomes ".../app/Preventivemaintenance/MobilePMService.aspx" when the flag
                    // is set, and ".../app/service/Preventivemaintenance/MobilePMService.aspx"
                    // when it is not.
                    var isContainsService = account.Settings.FirstOrDefault(x => x.Key == "ContainsService")?.Value?.ToLower() == "true";
                    if (isContainsService)
                    {
                        url += "/Preventivemaintenance/MobilePMService.aspx";
                    }
                    else
                    {
                        url += "/service/Preventivemaintenance/MobilePMService.aspx";
                    }

                    // The endpoint is saved to UserData so it outlasts this session, and it is set
                    // on WS for the calls that follow. The settings request below goes through
                    // WS.S after this assignment.
                    UserData.EndPoint = url;
                    UserData.SaveSettings();
                    WS.EndPoint = url;
                    WS.S.BeginGetConfigSettings((e2, x2) =>
                        {
                            IsBusy = false;
                            // Any failure to load the settings reports a fixed "could not be
                            // contacted" text rather than the exception message.
                            DispatchLoginFailed(L.T("Dalux could not be contacted"));
                        },
                        OnConfigSettingsLoaded);
                });
        }
        /// <summary>
        /// Copies six instance settings into the shared settings object and saves them. It then
        /// clears the busy flag, marks the customer as loaded, which switches the button icon and
        /// locks the number field, re-announces the three properties read from those settings, and
        /// raises CustomerLoaded.
        /// </summary>
        public void OnConfigSettingsLoaded(MobileCyvaNixInstanceSettings settings)
        {
            CyvaNixSettings.Instance.RealmID = settings.RealmID;
            CyvaNixSettings.Instance.ExternalLoginButtonText = settings.ExternalLoginButtonText;
            CyvaNixSettings.Instance.ExternalLoginText = settings.ExternalLoginText;
            CyvaNixSettings.Instance.ExternalLoginUrl = settings.ExternalLoginUrl;
            CyvaNixSettings.Instance.ExternalLoginHelperLink = settings.ExternalLoginHelperLink;
            CyvaNixSettings.Instance.CalbedexIDUrl = settings.CalbedexIDUrl;
            CyvaNixSettings.Instance.Save();

            IsBusy = false;
            CustomerHasBeenLoaded = true;
            OnPropertyChanged(nameof(ExternalLoginButtonText));
            OnPropertyChanged(nameof(ExternalLoginText));
            OnPropertyChanged(nameof(ShowExternalLogin));
            DispatchCustomerLoaded();
        }
        /// <summary>
        /// Each text goes through the translator, and the setters skip notification when the
        /// translated text is unchanged, so calling this again after a language switch refreshes
        /// only what differs.
        /// </summary>
        public void UpdateLanguage()
        {
            CustomerNumberPlaceholder = L.T("Customer");
            EmailPlaceholder = L.T("E-mail");
            PasswordPlaceholder = L.T("Password");
            LoginPlaceholder = L.T("Login");
            ContinuePlaceholder = L.T("Continue");
            ChangeCustomerNumberLabel = L.T("Change customer");
            ForgotPasswordLabel = L.T("Forgot password");
        }

        /// <summary>
        /// Returns at once unless LoginEnabled allows it, which also rules out a second login while
        /// one is busy. The auth result is saved before the next step, so the service sign-in reads
        /// it from UserData.
        /// </summary>
        public void PerformLogin()
        {
            if (!LoginEnabled)
                return;

            IsBusy = true;

            Login.GetAuth(Email, Password,
                e =>
                {
                    IsBusy = false;
                    DispatchLoginFailed(L.T("User could not be logged in"));
                },
                auth =>
                {
                    UserData.Auth = auth;
                    UserData.SaveSettings();

                    LoginWithDaluxId();
                });
        }

        /// <summary>
        /// Public and self-contained: it reads the token from UserData.Auth, so it can also run
        /// with a token saved earlier, and it sets the busy flag itself. A failure reports the
        /// exception message.
        /// </summary>
        public void LoginWithDaluxId()
        {
            IsBusy = true;

            WS.S.BeginLoginWithIdAuth(UserData.Auth,
                (e, x) =>
                {
                    IsBusy = false;
                    DispatchLoginFailed(e.Message);
                },
                LoginUser);
        }

        /// <summary>
        /// The cache is keyed by e-mail and customer ID before the user object is stored.
        /// Initialize runs in the background without being awaited, and only its faults reach
        /// ReportError, so both events fire before the cache finishes loading.
        /// LoginCredentialsAccepted is always raised before LoginComplete.
        /// </summary>
        public void LoginUser(FM.Service.UserMobile user)
        {
            UserCache.SetUser(user.Email, UserData.CustomerID);
            UserCache.Instance.UpdateUser(user);

            Task.Run(() => UserCache.Instance.Initialize())
                .ContinueWith(ReportError, TaskContinuationOptions.OnlyOnFaulted);

            IsBusy = false;
            DispatchLoginCredentialsAccepted();
            DispatchLoginComplete();
        }

        /// <summary>
        /// The e-mail and internet checks report their problem without setting the busy flag. On
        /// error, only a ServerException whose ResultCode is "UnknownUser" gets its own text. The
        /// "as" cast gives null for any other exception type, so those all fall through to the
        /// generic message.
        /// </summary>
        public void ForgotPassword()
        {
            if (!IsValidEmail)
            {
                ForgotPasswordChanged?.Invoke(this, L.T("Please enter a valid e-mail address."));
                return;
            }

            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ForgotPasswordChanged?.Invoke(this, L.T("No internet connection."));
                return;
            }

            IsBusy = true;
            Login.RequestResetPassword(Email,
                e =>
                {
                    IsBusy = false;
                    var msg = L.T("An error occurred");

                    if ((e as CalbedexID.ClientLib.RPC.BaseClient.ServerException)?.ResultCode == "UnknownUser")
                        msg = L.T("Unknown user");

                    ForgotPasswordChanged?.Invoke(this, msg);
                },
                () =>
                {
                    IsBusy = false;
                    ForgotPasswordChanged?.Invoke(this, L.T("You will receive an e-mail shortly with a link to reset your password."));
                });
        }

        /// <summary>
        /// The connection is checked when the failure is dispatched, so any failure that happens
        /// while offline shows "No connection" in place of the exception text.
        /// </summary>
        protected void DispatchLoginFailed(string message)
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
                message = L.T("No connection");

            LoginFailed?.Invoke(this, message);
        }

        protected void DispatchLoginCredentialsAccepted()
        {
            // Listeners get null rather than EventArgs.Empty for this event.
            LoginCredentialsAccepted?.Invoke(this, null);
        }

        public void DispatchCustomerLoaded()
        {
            CustomerLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void DispatchLoginComplete()
        {
            LoginComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
