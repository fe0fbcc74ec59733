/*
 * Login page that binds a view model to its entry fields and reacts to the view model's completion
 * and error events on the main thread. A QR scan fills in the customer name, but only after camera
 * permission is granted. The entries' Completed handlers move focus from customer to email, then
 * name, then phone, and finishing the phone field starts the login. When login completes, the page
 * raises its own LoginComplete event. It then either replaces the app's main page or pops itself
 * off the navigation stack.
 */
using System;
using System.Linq;
using Common;
using Common.Extensions;
using Common.Utilities;
using FM.PreventiveMaintenance;
using HelpDesk.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HelpDesk.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HelpDeskLoginPage : ContentPage
  {
    HelpDeskLoginViewModel ViewModel;
    public event EventHandler LoginComplete;

    /// <summary>
    /// When true, a finished login replaces Application.Current.MainPage instead of popping this
    /// page.
    /// </summary>
    bool IsStartPage;

    public HelpDeskLoginPage(bool isStartPage = false)
    {
      IsStartPage = isStartPage;
      InitializeComponent();

      ViewModel = new HelpDeskLoginViewModel();
      ViewModel.LoginComplete += ViewModel_LoginComplete;
      ViewModel.OnError += ViewModel_OnError;
      BindingContext = ViewModel;

      NavigationPage.SetHasNavigationBar(this, false);
    }

    void ViewModel_OnError(object sender, string message)
    {
      Device.BeginInvokeOnMainThread(async () =>
      {
        // Clears the busy flag before showing the alert so the form can be used again after an
        // error.
        ViewModel.IsBusy = false;
        await DisplayAlert(L.T("Error"), message, L.T("OK"));
      });
    }

    async void OnScanQRClicked(object sender, EventArgs args)
    {
      if (!await Common.DependencyServices.PermissionUtil.RequestPermission(Common.DependencyServices.Permission.Camera))
      {
        await DisplayAlert(L.T("Camera permission needed"), L.T("Camera permission needed in order to scan QR code."), L.T("OK"));
        return;
      }

      var scanpage = new FM.Common.Views.NewQrScanPage(L.T("Scan a valid QR-code to retrieve customer name"), false);
      scanpage.QrScanned += Scanpage_QrScanned;
      await Navigation.PushAsyncFixed(scanpage, animated: true);
    }

    /// <summary>
    /// Detaches itself from the scan page on the first result, so one scan sets CustomerName from
    /// the scanned CustomerId once and then moves focus to email.
    /// </summary>
    async void Scanpage_QrScanned(object sender, FM.Common.Models.QRObject obj)
    {
      ((FM.Common.Views.NewQrScanPage)sender).QrScanned -= Scanpage_QrScanned;
      ViewModel.CustomerName = obj.CustomerId;
      EmailEntry.Focus();
    }

    void ViewModel_LoginComplete(object sender, EventArgs e)
    {
      Device.BeginInvokeOnMainThread(async () =>
      {
        LoginComplete?.Invoke(this, EventArgs.Empty);
        // The page pops only when it is still the top of the stack, so no other page is removed.
        if (IsStartPage)
          Application.Current.MainPage = App.GetStartPage();
        else if (Navigation.NavigationStack.LastOrDefault() is HelpDeskLoginPage)
          await Navigation.PopAsyncFixed(animated: true);
      });
    }

    void CustomerNumberCompleted(object sender, EventArgs e)
    {
      EmailEntry.Focus();
    }

    void EmailCompleted(object sender, EventArgs e)
    {
      NameEntry.Focus();
    }

    void NameCompleted(object sender, EventArgs e)
    {
      PhoneEntry.Focus();
    }

    void PhoneCompleted(object sender, EventArgs e)
    {
      // Hides the keyboard before handing off to PerformLogin.
      PhoneEntry.Unfocus();

      ViewModel.PerformLogin();
    }
  }
}
