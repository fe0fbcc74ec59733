/*
 * Bindable model for one image in a gallery, carrying its URL, caption, loading and error state,
 * and zoom state. Loading and failure flags feed the spinner and error properties the view binds
 * to, and zoom changes are broadcast through MessagingCenter under IsZoomedTag so the owning
 * GalleryViewModel can react.
 */
using System;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
	public class GalleryItem : ViewModelBase
	{
		/// <summary>
		/// Public field, so it is not bindable and raises no change notification.
		/// </summary>
		public int ID;

		/// <summary>
		/// A fresh value per instance; GalleryViewModel uses it to tell which item was zoomed.
		/// </summary>
		public string GUID { get; private set; } = Guid.NewGuid().ToString();

		private string _ImageURL;
		public string ImageURL
		{
			get { return _ImageURL; }
			set
			{
				_ImageURL = value;
				OnPropertyChanged("ImageURL");
			}
		}

		public string Caption;

		public ICommand UpdateCommand
		{
			get;
			private set;
		}

        private bool _IsLoading = false;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                // IsLoading raises no notification of its own; it only forwards to IsRunning,
                // which the view binds to.
                IsRunning = _IsLoading;
            }
        }

        private bool _IsRunning = false;
        public bool IsRunning
        {
            get { return _IsRunning; }
            set
            {
                _IsRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        private bool _LoadingFailed = false;
        public bool LoadingFailed
        {
            get { return _LoadingFailed; }
            set
            {
                _LoadingFailed = value;
                // Forwards to ShowErrorMessage, which carries the change notification.
                ShowErrorMessage = _LoadingFailed;
            }
        }

        private bool _ShowErrorMessage = false;
        public bool ShowErrorMessage
		{
			get { return _ShowErrorMessage; }
			set { 
				_ShowErrorMessage = value;
				OnPropertyChanged("ShowErrorMessage");
				// ErrorMessage is computed, so it is re-notified here to re-check connectivity
				// whenever the error is shown or hidden.
				OnPropertyChanged("ErrorMessage");
			}
		}

		private bool _IsZoomed;
		public bool IsZoomed
		{
			get { return _IsZoomed; }
			set { 
				_IsZoomed = value;
				// Broadcasts the item itself instead of raising PropertyChanged; subscribers read
				// IsZoomed from the sent item.
				MessagingCenter.Send(this, IsZoomedTag);
			}
		}

        private PageStyle _PageStyle = PageStyle.Dark;
        public PageStyle PageStyle
        {
            get { return _PageStyle; }
            set
            {
                _PageStyle = value;
                // Only the derived indicator color is notified, since the style itself is not
                // bound.
                OnPropertyChanged("ActivityIndicatorColor");
            }
        }

        public Color ActivityIndicatorColor
		{
			get 
			{
				// White spinner on the dark style, gray for every other style.
				switch(PageStyle)
				{
					case PageStyle.Dark:
						return Color.White;
					default:
						return Color.Gray;
				}
			}
		}

		public string ErrorMessage
		{
			get
			{
				// Evaluated on each read, so the text reflects connectivity at the moment it is
				// notified.
				return DependencyServiceFactory.AppUtils.IsInternetAvailable() ? L.T("An error occurred") : L.T("No internet connection");
			}
		}

		public GalleryItem(string imageUrl, string caption = null)
		{
            // The spinner is on from construction until the view sets IsLoading to false.
            IsRunning = true;
			ImageURL = imageUrl;
			Caption = caption;
			UpdateCommand = new ClickCommand(ReloadImage);
		}

		void ReloadImage(object obj)
		{
			// Re-raises the change without altering the URL, so a bound image view loads it again.
			OnPropertyChanged("ImageURL");
		}

        // Message
        public static string IsZoomedTag = "IchHabeBinZoomed";
	}
}
