/*
 * Sets up the help-desk application. The constructor wires analytics, the app rater, error
 * reporting, settings, language and the version check. It then either logs a stored user in again
 * whose service is not yet upgraded, or goes straight to Init, which starts the offline cache and
 * picks the start page or the login page. The lifecycle handlers start and stop the version check,
 * subscribe to connectivity changes, and send the ReportingAction and TicketAction outboxes when
 * online. When the app sleeps, they schedule a reminder about unsent tickets. Whenever an outbox
 * action lacks an email and no user email is stored, the login page replaces MainPage.
 */
using System.Linq;
using HelpDesk.Caching;
using HelpDesk.Helpers;
using HelpDesk.Views;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views;
using FM.PreventiveMaintenance.Caching;
using FM.Service;
using FMHelpDesk.DependencyServices;
using HelpDesk.Models;
using Xamarin.Forms;
using FM.Database;
using CalbedexID.ClientLib.RPC;
using FM.Common.Views;
using HelpDesk;

[assembly: ExportFont("Roboto-Regular.ttf", Alias = "HelpDeskFont")]
namespace HelpDesk
{
    public class App : Application
    {
        /// <summary>
        /// Casts the shared CalbedexUtil.AppRater, which the constructor sets to a
        /// HelpDeskAppRater.
        /// </summary>
        public static HelpDeskAppRater Rater
        {
            get
            {
                return (HelpDeskAppRater)CalbedexUtil.AppRater;
            }
        }

        public App()
        {
            Analytics.Initialize("UA-XXXXXXXXX-X", "com.example.helpdesk", "CyvaNix HelpDesk", VersionCheck.VersionNumber, "");
            // The rater is created and told of the launch, and ReportErrorFunction is hooked into
            // CalbedexUtil, before settings and language load.
            CalbedexUtil.AppRater = new HelpDeskAppRater();
            CalbedexUtil.AppRater.AppLaunched();
            CalbedexUtil.ReportErrorFunction = ReportErrorFunction;

            // Settings must be loaded before the checks below read IsLoggedIn, UpgradedService,
            // UserEmail and CustomerID.
            Settings.LoadSettings();
            LanguageUtilities.LoadLanguage();
            VersionCheck.Instance.VersionURL = "http://accounts.vendor.example/helpdeskversions.xml";
            VersionCheck.Instance.AppStoreURL = GetAppStoreURL();
            WS.IsHelpDesk = true;
            Settings.IsHelpDesk = true;
            // Set here for both branches below; Init sets the same endpoint again on the normal
            // path.
            if (Settings.IsLoggedIn)
            {
                WS.EndPoint = Settings.ClientBaseUrl;
            }

            // A stored user whose service is not yet upgraded is logged in again with the saved
            // email and customer, while the start page is shown; ServiceUpgraded or LoginFailed
            // then runs Init. For example, UpgradedService false with email and customer set takes
            // this branch, while an empty email or UpgradedService true goes straight to Init.
            if (!Settings.UpgradedService && !string.IsNullOrEmpty(Settings.UserEmail) && !string.IsNullOrEmpty(Settings.CustomerID))
            {
                var viewModel = new ViewModels.HelpDeskLoginViewModel()
                {
                    Email = Settings.UserEmail,
                    CustomerName = Settings.CustomerID
                };
                viewModel.LoginComplete += ServiceUpgraded;
                viewModel.OnError += LoginFailed;
                viewModel.PerformLogin();
                // Init, run later from the login callbacks, keeps this page when still logged in,
                // since it only sets a start page while MainPage is null.
                MainPage = GetStartPage();
            }
            else
            {
                Init();
            }
        }

        /// <summary>
        /// Clearing the email stops the constructor from trying this re-login again on the next
        /// start; Init then runs on the main thread because it changes MainPage.
        /// </summary>
        private void LoginFailed(object sender, string e)
        {
            Settings.UserEmail = null;
            Device.BeginInvokeOnMainThread(Init);
        }

        /// <summary>
        /// Saving the flag makes later starts skip the re-login branch and lets OnStart fetch
        /// customer data.
        /// </summary>
        private void ServiceUpgraded(object sender, EventArgs eventArgs)
        {
            Settings.UpgradedService = true;
            Settings.SaveSettings();
            Device.BeginInvokeOnMainThread(Init);
        }

        /// <summary>
        /// The offline cache starts on a background task, so the page is chosen at once without
        /// waiting for it. Only if that task faults does the continuation report the error, clear
        /// the cache, alert the user and show the login page on the main thread.
        /// </summary>
        private void Init()
        {
            if (Settings.IsLoggedIn)
            {
                WS.EndPoint = Settings.ClientBaseUrl;
                Task.Run(() =>
                {
                    OfflineCache.Initialize();
                }).ContinueWith(exc =>
                {
                    CalbedexUtil.ReportError(exc);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The cache is cleared before the user is asked to log in again, so the
                        // next login starts from an empty cache.
                        OfflineCache.Instance.Clear();
                        await MainPage.DisplayAlert(L.T("Error"), L.T("An error occurred retrieving data. Please try logging in again."), L.T("OK"));
                        MainPage = new ExtendedNavigationPage(new HelpDeskLoginPage(true));
                    });
                }, TaskContinuationOptions.OnlyOnFaulted);

                if (MainPage == null)
                    MainPage = GetStartPage();
            }
            else
            {
                MainPage = new ExtendedNavigationPage(new HelpDeskLoginPage(true));
            }
        }

        /// <summary>
        /// The store link for the running platform, given to VersionCheck; any other platform gets
        /// the vendor's web site.
        /// </summary>
        private string GetAppStoreURL()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return "https://play.google.com/store/apps/details?id=com.example.helpdesk";
                case Device.iOS:
                    return "itms-apps://itunes.apple.com/dk/app/fm-helpdesk/id000000000?mt=8&uo=4";
                default:
                    return "http://www.vendor.example";
            }
        }

        /// <summary>
        /// Records a crash with the rater, then sends the error to the server as newline-joined
        /// lines holding email, customer, version and breadcrumbs. The send callbacks are empty and
        /// the catch swallows exceptions, so a failure while sending is not passed on to the
        /// caller.
        /// </summary>
        private void ReportErrorFunction(string error)
        {
            CalbedexUtil.AppRater.AppCrashed();
            try
            {
                List<string> args = new List<string>()
                {
                    "E-mail: " + UserData.Email,
                    "CustomerID: " + UserData.CustomerID,
                    "Version: " + VersionCheck.AppVersion,
                    "Breadcrumb: " + BreadcrumbUtilities.BreadcrumbsString,
                    error
                };

                WS.S.BeginLogClientError(string.Join("\n", args), (e,x) => { }, (r) => { });
            }
            catch (Exception)
            {
            }
        }

        #region EventHandlers

        /// <summary>
        /// Runs on each connectivity change: with valid outboxes it tries to send them, which
        /// happens only when now connected; otherwise it shows the login page.
        /// </summary>
        private void ConnectivityChanged(object sender,
            ConnectivityChangedEventArgs connectivityChangedEventArgs)
        {

            if (IsReportingsValid())
            {
                UpdateOutbox();
            }
            else
            {
                MainPage = new ExtendedNavigationPage(new HelpDeskLoginPage(true));
            }

        }

        /// <summary>
        /// Walks both outboxes and gives any action without an email the stored user email. It
        /// returns false at the first such action when no user email is stored, and true when the
        /// outboxes are empty or every action has an email.
        /// </summary>
        public static bool IsReportingsValid()
        {
            foreach (var action in Outbox<ReportingAction>.Instance.GetAllActions())
            {
                if (string.IsNullOrEmpty(action.Email))
                {
                    if (string.IsNullOrEmpty(Settings.UserEmail))
                        return false;
                    action.Email = Settings.UserEmail;
                }
            }
            foreach (var action in Outbox<TicketAction>.Instance.GetAllActions())
            {
                if (string.IsNullOrEmpty(action.Email))
                {
                    if (string.IsNullOrEmpty(Settings.UserEmail))
                        return false;
                    action.Email = Settings.UserEmail;
                }
            }
            return true;
        }

        /// <summary>
        /// Both outboxes are fired only while a connection is reported; offline this does nothing.
        /// </summary>
        private static void UpdateOutbox()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Outbox<ReportingAction>.Instance.Fire(true);
                Outbox<TicketAction>.Instance.Fire(true);
            }
        }

        public static NavigationPage GetStartPage()
        {
            return new ExtendedNavigationPage(new HelpDeskMainPage());
        }
        #endregion

        /// <summary>
        /// Starts the version check. When online and upgraded, it asks for customer data of the
        /// stored region without waiting: success goes to Settings.UpdateFromCustomerData, and an
        /// InvalidUserInput server error sends the user to login on the main thread.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            VersionCheck.Instance.Start();

            if (CrossConnectivity.Current.IsConnected && Settings.UpgradedService)
            {
                WS.S.BeginGetCustomerData3(
                    Settings.RegionMasterId,
                    (Exception exc, System.Xml.Linq.XElement x) =>
                    {
                        var exception = exc as BaseClient.ServerException;
                        if (exception != null && exception.ResultCode == "InvalidUserInput")
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MainPage = new ExtendedNavigationPage(new HelpDeskLoginPage(true));
                            });
                        }
                    },
                    Settings.UpdateFromCustomerData);
            }

            // This runs right after the customer-data request is started, so it may replace
            // MainPage before that callback does.
            if (!IsReportingsValid())
            {
                MainPage = new ExtendedNavigationPage(new HelpDeskLoginPage(true));
            }

            // Subscribed here and in OnResume, and removed in OnSleep.
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
        }

        /// <summary>
        /// Undoes OnSleep: it restarts the version check, subscribes again, tries to send the
        /// outboxes, drops the reminder set when the app slept, and refreshes the location.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            VersionCheck.Instance.Start();
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
            UpdateOutbox();
            DependencyService.Get<ILocalNotificationService>().CancelPendingNotifications();
            GetLocation();
        }

        /// <summary>
        /// Lets OnResume start the location lookup without waiting for it to finish.
        /// </summary>
        private async void GetLocation()
        {
            await LocationHelper.Instance.GetLocation();
        }

        /// <summary>
        /// Stops the version check and connectivity handling, schedules the unsent-ticket reminder,
        /// and pops a QR scan page on top, without animation, before the app sleeps.
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            VersionCheck.Instance.Stop();
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
            SetNotificationIfNecessary();
            if (CalbedexUtil.GetCurrentPage() is NewQrScanPage)
            {
                (CalbedexUtil.GetCurrentPage()).Navigation.PopAsyncFixed(false);
            }
            
        }

        /// <summary>
        /// Cancels any earlier reminder first, so at most one is pending, then counts the actions
        /// in both outboxes and sets no reminder when there are none. For example, 2 reporting and
        /// 1 ticket action give 3, texts built from the plural forms via Language.TranslateNumber,
        /// shown 60*60*2 = 7200 seconds later.
        /// </summary>
        public static void SetNotificationIfNecessary()
        {
            DependencyService.Get<ILocalNotificationService>().CancelPendingNotifications();

            int count = Outbox<ReportingAction>.Instance.GetAllActionsCount() + Outbox<TicketAction>.Instance.GetAllActionsCount();

            if (count <= 0)
                return;

            var s1 = Language.TranslateNumber(count, "1 unsent ticket", "{0} unsent tickets");
            var s2 = Language.TranslateNumber(count, "1 ticket has not been sent yet. Click here to send it.",
                "{0} tickets have not been sent yet. Click here to send them.");

            int hours = 2;
            Notification notification = new Notification(s1, s2, 60 * 60 * hours);
            notification.Schedule();
        }
    }
}
