/*
 * Shows one photo from a URL on a page bound to a new PhotoViewModel. The close button dims to
 * half opacity while pressed and returns to full on release. An uncancelled tap raises Closed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MR.Gestures;
using Common.ViewModels;
using Common.Controls;

namespace Common.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPage : Xamarin.Forms.ContentPage {
        PhotoViewModel ViewModel;

		public event EventHandler Closed;

        public PhotoPage(string photo) {
			ViewModel = new PhotoViewModel();
			BindingContext = ViewModel;
            InitializeComponent ();
            // ImageView comes from the XAML, so it can only be set after InitializeComponent.
            ImageView.SourceUrl = photo;
        }

		void CloseButton_Down(object sender, DownUpEventArgs e) {
            (sender as Xamarin.Forms.Frame).Opacity = 0.5;
        }

        void CloseButton_Up(object sender, DownUpEventArgs e) {
            (sender as Xamarin.Forms.Frame).Opacity = 1;
        }

		void CloseButton_Tapping(object sender, TapEventArgs e) {
			if (!e.Cancelled) {
				OnClose();
            }
		}

		void OnClose() {
			// Dismissal is left to subscribers.
			Closed?.Invoke(this, EventArgs.Empty);
		}
    }
}
