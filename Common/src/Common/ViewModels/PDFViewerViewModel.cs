/*
 * View model for a PDF viewer that fetches a document through DataCache and hands the local file
 * path to the view. Update marks the view busy and asks the cache for the URL returned by
 * GetDownloadUrl. Success resolves the cached file and raises UrlChanged through SetFile; failure
 * goes to SetError, which shows a no-data message chosen by connectivity. Subclasses can change
 * the source by overriding GetDownloadUrl.
 */
using System;
using System.Windows.Input;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Common.Views;
using Xamarin.Forms;

namespace Common.ViewModels
{
    public class PDFViewerViewModel : ViewModelBase
    {
		public event EventHandler<string> UrlChanged;

		public ICommand UpdateCommand { get; private set; }

		/// <summary>
		/// Set only in the constructor; subclasses can redirect downloads through GetDownloadUrl.
		/// </summary>
		private string RemoteUrl { get; }

		// changes based on if it is a offlinemode page.
		public bool ShowOfflineDownloadSuggestion { get; set; }

		public PDFViewerViewModel(string remoteUrl, string filename) : base()
		{
			PageTitle = filename;
			RemoteUrl = remoteUrl;
			UpdateCommand = new Command(Update);
		}

		/// <summary>
		/// Do not make protected - you will break other things!
		/// </summary>
		public virtual void Update()
		{
			// Busy is set before the request, so the spinner shows while the cache fetches.
			IsBusy = true;
			// GetDownloadUrl is called again inside the success callback to find the cached file,
			// so an override must return the same URL on both calls.
			DataCache.Instance.GetOrDownload(GetDownloadUrl(), SetError, (entry) => 
			{
				var localFilePath = DataCache.Instance.GetLocalFilePath(GetDownloadUrl());
				SetFile(localFilePath);	
			});
		}

		/// <summary>
		/// Subclasses override this to load a different URL than the one passed to the constructor.
		/// </summary>
		public virtual string GetDownloadUrl()
		{
			return RemoteUrl;
		}

		protected void SetError(Exception e)
		{
            // Posted to the main thread because the cache may report errors from a background
            // callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
                var hasInternet = DependencyServiceFactory.AppUtils.IsInternetAvailable();
                NoData = true;
                NoDataText = hasInternet ? L.T("An error occurred") : L.T("No connection");
				// The offline hint appears only when there is no connection and the page has opted
				// in through ShowOfflineDownloadSuggestion.
				NoDataDetail = hasInternet == false && ShowOfflineDownloadSuggestion ? L.T("Next time you are online, you can make the file available offline so you always have access to it.") : "";
                SetStatusChanged();
            });
		}

		/// <summary>
		/// Clears the no-data state before raising UrlChanged, so the view can show the document
		/// right away.
		/// </summary>
		protected void SetFile(string localPath)
		{
			IsBusy = false;
			NoData = false;
			SetStatusChanged();
			// Passes the local path, not the remote URL, to the view.
			UrlChanged?.Invoke(this, localPath);
		}
		
	}
}
