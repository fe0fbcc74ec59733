using System;
using System.Linq;
using Common.Utilities;
using FM.Common.Models;
using FM.Common.ViewModels;
using Xamarin.Forms;

namespace FM.Common.Views
{
    /// <summary>
    /// Shows the customer's external (single sign-on) login page. The page hands back a token as
    /// the query parameter "token" of the address it goes to last; the token is traded for an
    /// authentication and LoginComplete is raised.
    /// </summary>
    public class ExternalLoginPage : ContentPage
    {
        public event EventHandler LoginComplete;

        public ExternalLoginViewModel ViewModel = new ExternalLoginViewModel();

        public ExternalLoginPage(string title)
        {
            Title = title;
            BindingContext = ViewModel;
            ViewModel.AuthReceived += (s, e) => LoginComplete?.Invoke(this, EventArgs.Empty);
            ViewModel.LoginFailed += (s, message) => Device.BeginInvokeOnMainThread(() =>
            {
                ViewModel.IsProcessing = false;
                DisplayAlert(L.T("Error"), L.T(message), L.T("OK"));
            });

            var webView = new WebView { Source = CyvaNixSettings.Instance.ExternalLoginUrl };
            webView.Navigating += Navigating;
            Content = webView;
        }

        private void Navigating(object sender, WebNavigatingEventArgs e)
        {
            var query = e.Url?.Split('?').Skip(1).FirstOrDefault() ?? "";
            var token = query.Split('&').Where(x => x.StartsWith("token=")).Select(x => Uri.UnescapeDataString(x.Substring(6))).FirstOrDefault();
            if (string.IsNullOrEmpty(token) || ViewModel.IsProcessing)
                return;

            e.Cancel = true;
            ViewModel.IsProcessing = true;
            ViewModel.TokenReceived(token);
        }
    }
}
