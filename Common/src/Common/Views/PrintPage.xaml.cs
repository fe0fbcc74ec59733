/*
 * Drives a two-stage print popup. The first OK press switches the page into open mode, shows the
 * loading view and raises PrintClicked with the attachment switch's state. OnFinished later
 * re-enables the button, and a second press raises OpenClicked. OnFailed and OnFinished post their
 * status updates to the main thread.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace Common.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrintPage : PopupPage {

		/// <summary>
		/// Starts false and is set by the first OK press; nothing resets it, so every later press
		/// raises OpenClicked.
		/// </summary>
		bool isOpenMode;

		public event EventHandler CancelClicked;
		public event EventHandler<bool> PrintClicked;
		public event EventHandler OpenClicked;

		public PrintPage() {
			InitializeComponent();

			CloseWhenBackgroundIsClicked = false;

			StatusLabel.Text = Utilities.L.T("Downloading") + "...";
		}

		private void Cancel_Clicked(object sender, EventArgs e) {
			CancelClicked?.Invoke(this, EventArgs.Empty);
		}

		public void HideAttachmentView() {
			PreLoadingView.IsVisible = false;
		}

		private void OK_Clicked(object sender, EventArgs e) {
			if (isOpenMode) {
				OpenClicked?.Invoke(this, EventArgs.Empty);
			}
			else {
				OKButton.Text = Utilities.L.T("Open");
				// OnFinished re-enables the button; OnFailed leaves it disabled, so open mode is
				// unreachable after a failure.
				OKButton.IsEnabled = false;
				LoadingView.IsVisible = true;
				PreLoadingView.Opacity = 0;
				isOpenMode = true;
				PrintClicked?.Invoke(this, AttSwitch.IsToggled);
			}
		}

		public void OnFailed() {
			// The UI change is posted to the main thread, so this method can be called from any
			// thread.
			Device.BeginInvokeOnMainThread(() => {
				BusyIndicator.IsVisible = false;
				StatusLabel.Text = Utilities.L.T("Download failed.");
			});
		}

		public void OnFinished() {
			Device.BeginInvokeOnMainThread(() => {
				BusyIndicator.IsVisible = false;
				StatusLabel.Text = Utilities.L.T("PDF is ready.");
				OKButton.IsEnabled = true;
			});
		}
	}
}
