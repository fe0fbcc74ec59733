/*
 * Builds the contact screen: creates a view model, routes its two click events to handlers that
 * confirm and dial the emergency number or open the contact info page, then binds it as the data
 * context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HelpDesk.ViewModels;
using Common.Extensions;
using FM.Database;
using Common.Utilities;

namespace HelpDesk.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactPage : ContentPage
	{
		#region --- Member Variables 

		ContactViewModel viewModel;
		#endregion

		#region --- Properties --- 
		#endregion

		#region --- Constructors --- 

		public ContactPage()
		{
			// - Show back button text
			NavigationPage.SetBackButtonTitle(this, L.T("Back"));

			InitializeComponent();

			viewModel = new ContactViewModel();
			viewModel.CallEmergencyClicked += OnCallEmergencyServiceClick;
			viewModel.ShowContactInfoClicked += OnShowContactInfoClick;
			BindingContext = viewModel;
		}

		#endregion

		#region --- Event Handlers --- 

		async void OnCallEmergencyServiceClick(Object sender, EventArgs args)
		{
			// DisplayAlert returns true only when the Call button is chosen, so Cancel dials
			// nothing.
			if (await DisplayAlert(L.T("Urgent service"), "+45 " + Settings.EmergencyPhoneNo, L.T("Call"), L.T("Cancel")))
			{
				Device.OpenUri(new Uri(string.Format("tel:{0}", Settings.EmergencyPhoneNo)));
			}
		}

		async void OnShowContactInfoClick(Object sender, EventArgs args)
		{
			// Pushes a new page instance on each click.
			await Navigation.PushAsyncFixed(new ContactInfoPage());
		}

		#endregion
	}
}
