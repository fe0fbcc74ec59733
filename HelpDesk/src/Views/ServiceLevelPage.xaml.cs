/*
 * Lists service levels through its view model; selecting a row pushes a detail page for that item,
 * then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

using Common.Extensions;
using HelpDesk.Models;
using HelpDesk.ViewModels;

namespace HelpDesk.Views {
	[DesignTimeVisible(false)]
	public partial class ServiceLevelPage : ContentPage {
		private ServiceLevelViewModel viewModel;
		public ServiceLevelPage() {
			InitializeComponent();
			viewModel = new ServiceLevelViewModel();
			this.BindingContext = viewModel;
		}

		#region event handlers
		async void OnItemSelected(object sender, SelectedItemChangedEventArgs e) {
			// Clearing the selection below raises this handler again with null, so this return
			// stops a second navigation.
			if (e.SelectedItem == null) {
				return;
			}
			await Navigation.PushAsyncFixed(new ServiceLevelItemPage(e.SelectedItem as ServiceLevelItem), true);
			// Clearing the selection lets the same row be selected again later.
			if (List != null) {
				List.SelectedItem = null;
			}
		}
		#endregion
	}
}
