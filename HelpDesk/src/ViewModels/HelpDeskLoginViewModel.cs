/*
 * Collects the customer, name, email and phone for help-desk sign-in, checks them, then runs a
 * chain of asynchronous service calls. The chain looks up the account by account name, then the
 * region by help-desk id, then the customer data, and each success callback starts the next step.
 * The customer field holds both parts as "account/help-desk id", and AccountName and HelpDeskId
 * split them apart. Any failure in the chain is reported through OnError. The chain ends only when
 * the offline cache reports it has initialized, which raises LoginComplete. Settings supply the
 * starting field values and store the entries on success.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using FM;
using Plugin.Connectivity;
using System.Windows.Input;
using Common.Utilities;
using Common.ViewModels;
using FM.Database;
using FM.Service;
using HelpDesk.Helpers;
using Plugin.Connectivity.Abstractions;

namespace HelpDesk.ViewModels
{
    public class HelpDeskLoginViewModel : ViewModelBase
    {
        private ICommand _loginCommand;
        /// <summary>
        /// The fields start from the stored settings, so a returning user sees their previous
        /// entries.
        /// </summary>
        private string _customerName = Settings.CustomerID;
        private string _name = Settings.UserName;
        private string _email = Settings.UserEmail;
        private string _telephone = Settings.UserPhoneNo;

        public event EventHandler<string> OnError;
        public event EventHandler LoginComplete;

        public HelpDeskLoginViewModel()
        {
            LoginCommand = new ClickCommand(PerformLogin);
        }

        public ICommand LoginCommand
        {
            get { return _loginCommand; }
            private set
            {
                if (Equals(_loginCommand, value))
                    return;
                _loginCommand = value;
                OnPropertyChanged();
            }
        }

        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                if (string.Equals(_customerName, value, StringComparison.Ordinal))
                    return;
                _customerName = value;
                // AccountName and HelpDeskId are both computed from this text, so bindings to them
                // are notified as well.
                OnPropertyChanged(nameof(AccountName));
                OnPropertyChanged(nameof(HelpDeskId));
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                _email = value;
                // IsEmailValid is derived from Email, so a change to Email must also notify it.
                OnPropertyChanged(nameof(IsEmailValid));
                OnPropertyChanged();
            }
        }

        public string Telephone
        {
            get { return _telephone; }
            set
            {
                if (string.Equals(_telephone, value, StringComparison.Ordinal))
                    return;
                _telephone = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null or empty email is rejected before the utility check runs, and the address is
        /// lowercased before it is validated.
        /// </summary>
        private bool IsEmailValid => !string.IsNullOrEmpty(Email) && CalbedexUtil.IsValidEmailAddress(Email.ToLower());

        public string AccountName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CustomerName))
                    return "";
                // For "shop / 12", split[0] trimmed gives "shop". With no slash, the whole text
                // trimmed is the account name.
                var split = CustomerName.Split('/');
                return split[0].Trim();
            }
        }

        public string HelpDeskId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CustomerName))
                    return "";
                // Only the second segment is used: "shop/12/x" gives "12", and "shop" with no
                // slash gives an empty id.
                return CustomerName.Split('/').Length == 1 ? "" : CustomerName.Split('/')[1].Trim();
            }
        }

        public void PerformLogin()
        {
            // The combined check comes first, so when both fields are bad the user sees both
            // problems in one message.
            if (string.IsNullOrEmpty(CustomerName) && !IsEmailValid)
            {
                DispatchOnError(L.T("Customer missing and email is invalid"));
                return;
            }
            if (string.IsNullOrEmpty(CustomerName))
            {
                DispatchOnError(L.T("Customer missing"));
                return;
            }
            if (!IsEmailValid)
            {
                DispatchOnError(L.T("Email is invalid"));
                return;
            }
            FetchCustomerAccountInfo();
        }

        private void FetchCustomerAccountInfo()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var accountService = new AccountService();
                // The busy flag is set only when a request is actually sent. Without a connection,
                // only the error is raised.
                IsBusy = true;
                var accountName = AccountName?.ToLower().Trim();
                // These two account names are looked up as the "dev" account. AccountInfoLoaded
                // later rewrites the host in their base URL.
                if (accountName == "developer1" || accountName == "developer2")
                {
                    accountName = "dev";
                }
                accountService.BeginGetAccountInformation(accountName.Trim(),
                    (exception, xElement) => AccountInfoLoadError(exception, xElement), 
                    AccountInfoLoaded);
            }
            else
            {
                OnConnectionError();
            }
        }

        /// <summary>
        /// The exception and element are not examined. Any lookup failure is shown as an invalid
        /// customer name.
        /// </summary>
        private void AccountInfoLoadError(Exception exception, XElement xElement)
        {
            DispatchOnError(string.Format(L.T("'{0}' is not a valid customer name. Please try again."), CustomerName));
        }

        private void OnConnectionError()
        {
            DispatchOnError(L.T("No internet connection. Please turn on wifi or mobile data and try again."));
        }

        private void AccountInfoLoaded(Account result)
        {
            var baseUrl = result.BaseUrl;

            // This is true only when some setting has the key "ContainsService" and exactly the
            // value "true". The comparison is case-sensitive, so "True" counts as false.
            var containsService = result.Settings.Any(x => x.Key.Equals("ContainsService") && x.Value.Equals("true"));
            // For the two developer account names, a fixed localhost host and port in the base URL
            // is replaced with a different host. All other accounts keep the URL unchanged.
            switch (AccountName?.ToLower().Trim())
            {
                case "developer1":
                    baseUrl = baseUrl.Replace("localhost:51856", "192.168.1.117:45455");
                    break;
                case "developer2":
                    baseUrl = baseUrl.Replace("localhost:51856", "192.168.1.126:45455");
                    break;
            }


            // With base "X", this gives "X/Preventivemaintenance/MobilePMService.aspx". Otherwise
            // the path gets an extra "/service" segment before it.
            if (containsService)
            {
                baseUrl = baseUrl + "/Preventivemaintenance/MobilePMService.aspx";
            }
            else
            {
                baseUrl = baseUrl + "/service/Preventivemaintenance/MobilePMService.aspx";
            }

            // The endpoint is saved to settings and assigned to WS before the region request is
            // issued through WS.S.
            Settings.ClientBaseUrl = baseUrl;
            Settings.SaveSettings();
            WS.EndPoint = baseUrl;
            WS.IsHelpDesk = true;
            WS.S.BeginGetRegionIdFromHelpDeskId(HelpDeskId, (exc, x) =>
            {
                // A server exception with result code "InvalidUserInput" shows the server's own
                // message. Every other failure, including non-server exceptions, is reported as a
                // connection problem.
                if (exc is CalbedexID.ClientLib.RPC.BaseClient.ServerException serverException)
                {
                    if (serverException.ResultCode == "InvalidUserInput")
                    {
                        DispatchOnError(serverException.Message);
                    }
                    else
                    {
                        OnConnectionError();
                    }
                }
                else
                {
                    OnConnectionError();
                }
            }, RegionIdReceived);
        }

        private void RegionIdReceived(int obj)
        {
            // The region id is stored in settings first, and then that stored value keys the
            // customer data request.
            Settings.RegionMasterId = obj;
            WS.S.BeginGetCustomerData3(Settings.RegionMasterId, (exc, x) =>
            {
                DispatchOnError(exc.Message);
            }, UpdateCustomerData);
        }

        public async void UpdateCustomerData(CustomerData fetchedData)
        {
            if (!fetchedData.HasHelpdesk)
            {
                DispatchOnError(
                    string.Format(L.T("'{0}' is not a valid customer name. Please try again."), CustomerName));
                return;
            }
            // The required-field rules come from the fetched customer data. The combined message
            // appears only when both fields are required and both are blank.
            if (fetchedData.RequireName && string.IsNullOrWhiteSpace(Name) && fetchedData.RequirePhoneNumber && string.IsNullOrWhiteSpace(Telephone))
            {
                DispatchOnError(L.T("Name and phone number are required."));
                return;
            }
            else if (fetchedData.RequireName && string.IsNullOrWhiteSpace(Name))
            {
                DispatchOnError(L.T("Name is required."));
                return;
            }
            else if (fetchedData.RequirePhoneNumber && string.IsNullOrWhiteSpace(Telephone))
            {
                DispatchOnError(L.T("Phone number is required."));
                return;
            }

            // Values are saved trimmed. Email, help-desk id and customer id are also lowercased.
            Settings.UserEmail = Email.ToLower()?.Trim() ?? "";
            Settings.UserPhoneNo = Telephone?.Trim() ?? "";
            Settings.UserName = Name?.Trim() ?? "";
            Settings.HelpDeskID = HelpDeskId.ToLower().Trim();
            Settings.CustomerID = CustomerName.ToLower().Trim();
            Settings.UpgradedService = true;
            Settings.SaveSettings();

            Settings.UpdateFromCustomerData(fetchedData);

            // The handler is attached before the update starts, so an initialization raised during
            // UpdateOfflineData is not missed.
            OfflineCache.Instance.CacheInitialized += OfflineCacheInitialized;
            OfflineCache.Instance.UpdateOfflineData();
        }

        private void OfflineCacheInitialized(object sender, EventArgs e)
        {
            // The handler detaches itself first, so a later cache initialization does not raise
            // LoginComplete again for this view model.
            OfflineCache.Instance.CacheInitialized -= OfflineCacheInitialized;
            IsBusy = false;
            LoginComplete?.Invoke(this, EventArgs.Empty);
        }

        private void DispatchOnError(string message)
        {
            OnError?.Invoke(this, message);
        }
    }
}
