/*
 * Shows the outcome of sending a ticket and drives retries, calling Retry each time the page
 * appears. On a failed send it asks the user to try again or save for later. Home and back both
 * return to the root page.
 */
using Common.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.ViewModels;
using FM.Common.ViewModels;

namespace HelpDesk.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceiptPage : ContentPage
	{
		readonly HelpDesk.ViewModels.ReceiptViewModel ViewModel;

		public ReceiptPage(FM.Common.ViewModels.EditTicketViewModel addReportingViewModel)
		{
			this.ViewModel = new HelpDesk.ViewModels.ReceiptViewModel(addReportingViewModel);
			this.ViewModel.UnableToSend += UnableToSendHandler;
			this.ViewModel.HomeClicked += HomeClicked;
			this.BindingContext = this.ViewModel;

			InitializeComponent();
			Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Retry runs on every appearance, including when the page is shown again.
			this.ViewModel.Retry();
		}

		private async void HomeClicked(object sender, EventArgs args)
		{
			await Navigation.PopToRootAsync();
		}

		protected override bool OnBackButtonPressed()
		{
			if (ViewModel.IsBusy == false)
			{
				this.Navigation.PopToRootAsync();
			}
			// Returning true consumes the back press, so while busy it does nothing.
			return true;
		}

		void UnableToSendHandler(object sender, EventArgs eventArgs)
		{
			// Runs the alert and property updates on the main thread, whichever thread raised the
			// event.
			Device.BeginInvokeOnMainThread(async () => {
				this.ViewModel.IsBusy = false;
				this.ViewModel.Status = L.T("Error");
				var errorMessage = L.T(
					"The ticket could not be sent. Check your internet connection and try again or save for later.");
				var ans = await DisplayAlert(L.T("Error"), errorMessage, L.T("Save for later"), L.T("Try again"));
					// DisplayAlert returns true for "Save for later" and false for "Try again".
					if (ans == false)
					{
						this.ViewModel.Retry();
					}
					else
					{
						this.ViewModel.SaveForLater();
					}
			});
		}
	}
}
