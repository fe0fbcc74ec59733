/*
 * Runs the login screen by reacting to events raised by the view model it is given, which is also
 * its binding context. Failures and the forgot-password result become alerts, dispatched to the
 * main thread because the events may come from elsewhere. Success is passed on only when the
 * version check allows login. The entries' Completed handlers drive the steps: customer number,
 * then email and password, with the external login page as a separate route. The back button first
 * steps back from a loaded customer before leaving the page.
 */
using System;
using System.Linq;
using Common.Converters;
using Common.Extensions;
using Common.Utilities;
using FM.Common.Models;
using FM.Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FM.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginViewModel ViewModel;
        public LoginPage(LoginViewModel viewModel)
        {
            ViewModel = viewModel;
            BindingContext = ViewModel;

            ViewModel.LoginCredentialsAccepted += ViewModel_LoginSucceeded;
            ViewModel.LoginFailed += ViewModel_LoginFailed;
            ViewModel.AccountFailed += ViewModel_AccountFailed;
            ViewModel.ForgotPasswordChanged += ViewModel_ForgotPasswordChanged;
            ViewModel.ExternalLoginClicked += ViewModel_ExternalLoginClicked;
            InitializeComponent();
            // Focus needs the controls created by InitializeComponent, so it must stay after that
            // call.
            CustomerNumberEntry.Focus();
        }

        void ViewModel_ExternalLoginClicked(object sender, EventArgs e)
        {
            // The page reports back through LoginComplete rather than a return value, so the
            // handler is attached before the push.
            var page = new ExternalLoginPage(CyvaNixSettings.Instance.ExternalLoginButtonText);
            page.LoginComplete += ExternalLoginPage_LoginComplete;
            Navigation.PushAsyncFixed(page);
        }

        void ExternalLoginPage_LoginComplete(object sender, EventArgs e)
        {
            // The external page is popped first, then the view model is asked to finish the login,
            // both on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsyncFixed();
                ViewModel.LoginWithDaluxId();
            });
        }


        void ViewModel_ForgotPasswordChanged(object sender, string s)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert(L.T("Forgot password"), s, "OK");
            });
        }

        void ViewModel_SignUpClicked(object sender, Page page)
        {
            Navigation.PushModalAsyncFixed(page);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // For example, width 400 and height 800 gives portrait, so the logo shows; on a tablet
            // it shows in either orientation.
            var portrait = height > width;
            ViewModel.ShowLogo = portrait || Device.Idiom == TargetIdiom.Tablet;
            // For example, a width of 300 lets the entries fill the screen, while 400 keeps them
            // at 320 and centred.
            if (width <= 320) 
            {
                // -1 clears the fixed width request so FillAndExpand decides the size.
                EntryContainer.WidthRequest = -1;
                EntryContainer.HorizontalOptions = LayoutOptions.FillAndExpand;

            }
            else 
            {
                EntryContainer.WidthRequest = 320;
                EntryContainer.HorizontalOptions = LayoutOptions.Center;
            }
        }


        void ViewModel_AccountFailed(object sender, string e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert(
                    "",
                    L.T("Customer number not recognized."),
                    L.T("OK"));
            });
        }

        void ViewModel_LoginFailed(object sender, string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert(
                    "",
                    message,
                    L.T("OK"));
            });
        }

        void ViewModel_LoginSucceeded(object sender, object e)
        {
            LoginCompleted();
        }

        void LoginCompleted()
        {
            // When login is not allowed, only the busy flag is cleared, so the user is no longer
            // blocked and DispatchLoginComplete is not called.
            if (VersionCheck.Instance.CanLogin)
            {
                ViewModel.DispatchLoginComplete();
            }
            else
            {
                ViewModel.IsBusy = false;
            }
        }

        void CustomerNumber_Completed(object sender, EventArgs e)
        {
            ViewModel.LoadCustomer();
        }

        void Email_Completed(object sender, EventArgs e)
        {
            PasswordEntry.Focus();
        }

        void Password_Completed(object sender, EventArgs e)
        {
            PasswordEntry.Unfocus();
            ViewModel.PerformLogin();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press; clearing the flag takes the user back to the
            // customer number step instead of leaving the page.
            if (ViewModel.CustomerHasBeenLoaded)
            {
                ViewModel.CustomerHasBeenLoaded = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }
        void OnImageTapped(object sender, EventArgs args)
        {
            var untranslated = "";
            if (Language.UntranslatedKeys.Any())
            {
                // The bullet goes only between keys, so keys A and B give "A\n●B", and the first
                // key has no bullet.
                untranslated = string.Join("\n●", Language.UntranslatedKeys);
                untranslated = "\n\nUntranslated:\n" + untranslated;
            }
            var version = VersionCheck.AppVersion;
            DisplayAlert("Version", $"Du bruger version {version} af appen." + untranslated, "OK");
        }

    }

}
