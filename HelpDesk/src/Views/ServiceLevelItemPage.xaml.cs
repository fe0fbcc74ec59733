/*
 * Shows one service-level item by building its view model from the item and binding to it, then
 * opens each link the view model raises through OpenVideo.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

using HelpDesk.Models;
using HelpDesk.ViewModels;

namespace HelpDesk.Views {
	[DesignTimeVisible(false)]
	public partial class ServiceLevelItemPage : ContentPage {
		private ServiceLevelItemViewModel viewModel;
		public ServiceLevelItemPage(ServiceLevelItem item) {
			viewModel = new ServiceLevelItemViewModel(item);
			viewModel.OpenVideo += OnOpenVideo;
			this.InitializeComponent();
			this.BindingContext = viewModel;
		}

		#region event handlers
		private void OnOpenVideo(object sender, string url) {
			// A null or malformed url makes new Uri throw, so the catch shows a localized alert
			// instead of letting the failure escape.
			try {
				Device.OpenUri(new Uri(url));
			} catch {
				DisplayAlert(Common.Utilities.L.T("Invalid link"), Common.Utilities.L.T("Link could not be opened"),
					Common.Utilities.L.T("OK"));
			}
		}
		#endregion
	}
}
