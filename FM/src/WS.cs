/*
 * Central access point for the mobile service clients. WS holds the endpoint and builds a fresh
 * FMService or BIM proxy client on each property read, using request info made from the current
 * UserData credentials. Changes to EndPoint or the login therefore take effect on the next read.
 * FMService can put up a login page and, once login completes, calls the static
 * LoginCompletedHandler.
 */
using System;
using System.Net;
using Common;
using Common.Caching;
using Common.Models;
using Common.Utilities;
using Calbedex.Shared.Xml;
using FM.Common.ViewModels;
using FM.Service;
using Xamarin.Forms;

namespace FM.Service
{
    public class WS
    {

        public static bool IsHelpDesk = false;
        private static string _endPoint = "https://dev.service.example/app/service/Preventivemaintenance/MobilePMService.aspx";
        public static string EndPoint
        {
            // Reads pass the stored address through Utilities.HTTPSify; writes store it as given.
            get { return Utilities.HTTPSify(_endPoint); }
            set { _endPoint = value; }
        }

        public static string RequestInfo
        {
            get
            {
                return CreateRequestInfo( UserData.Auth );
            }
        }

        public static string CreateRequestInfo( string auth )
        {
            // The client name reported depends on IsHelpDesk, so set it before reading S or
            // calling GetCustomService.
            return string.Format("<RequestInfo Authentication=\"IdAuth:{0}\" Commit=\"true\" ClientSoftwareName=\"{1}\" ClientSoftwareVersion=\"{2}\" MobilePlatform=\"{3}\"/>", auth, IsHelpDesk ? "HelpDesk app" : "CyvaNix app", VersionCheck.VersionNumber, VersionCheck.VersionPrefix);
        }

        public static FMService GetCustomService(string auth)
        {
            return new FMService(CreateRequestInfo(auth), EndPoint);
        }

        public static FMService S
        {
            get
            {
                return new FMService(RequestInfo, EndPoint);
            }
        }

        public static int SiteRightsID
        {
            get
            {
                return UserData.SiteRightsID;
            }
        }

        public static BIMProxy.ProxyClient Bim
        {
            get
            {
                return new BIMProxy.ProxyClient(UserData.Auth, SiteRightsID, BimEndpoint);
            }
        }

        private static string BimEndpoint
        {
            get
            {
                // Keeps everything before "Preventivemaintenance" and appends bim/BIMProxy.aspx,
                // so .../service/Preventivemaintenance/MobilePMService.aspx becomes
                // .../service/bim/BIMProxy.aspx.
                return EndPoint.Split(new string[] { "Preventivemaintenance" }, StringSplitOptions.RemoveEmptyEntries)[0] + "bim/BIMProxy.aspx";
            }
        }

        public static Action LoginCompletedHandler;
    }

    public class FMService : MobilePMServiceClient
	{
		public FMService( string requestInfo, string serviceurl ) : base(requestInfo, serviceurl)
		{ }

        void LoginCompleted(object sender, EventArgs e)
        {
            var vm = sender as LoginViewModel;
            // Unsubscribes itself so the handler runs once per login page.
            vm.LoginComplete -= LoginCompleted;
            WS.LoginCompletedHandler?.Invoke();
        }

        private void StartApp()
        {
            var vm = new LoginViewModel();
            var page = new Common.Views.LoginPage(vm);
            vm.LoginComplete += LoginCompleted;
            // Replaces the whole main page with the login page inside a navigation page.
            Application.Current.MainPage = new global::Common.Controls.ExtendedNavigationPage(page);
        }
	}
}
