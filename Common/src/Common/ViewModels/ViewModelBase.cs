/*
 * Base view model that raises PropertyChanged for bindable state shared by list screens: the busy
 * flag, the title, empty-list messages and pull-to-refresh. UpdateNoData maps a cache's state onto
 * these properties on the main thread. It picks an empty-list message and then refreshes the
 * derived ShowData, ShowActivityIndicator and ShowNoData values through SetStatusChanged. NoData
 * should be set before calling it, because the chosen message depends on it.
 */
using Common.Annotations;
using Common.Utilities;
using Xamarin.Forms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Common.ViewModels
{
	public class ViewModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Set only by DisposeViewModel.
		/// </summary>
		public bool IsDisposed;
		bool isBusy;
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Notifies only on an actual change, then raises IsBusyChanged after the property
		/// notification.
		/// </summary>
		public bool IsBusy { get { return isBusy; } set { if (isBusy != value) { isBusy = value; OnPropertyChanged("IsBusy"); OnIsBusyChanged(); } } }
		public event EventHandler IsBusyChanged;
		protected virtual void OnIsBusyChanged()
		{
			IsBusyChanged?.Invoke(this, EventArgs.Empty);
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
		public virtual void DisposeViewModel()
		{
			IsDisposed = true;
		}

		private string _PageTitle;
		public virtual string PageTitle { get { return _PageTitle; } set { _PageTitle = value; OnPropertyChanged("PageTitle"); } }


		private bool _NoData;
		public bool NoData { get { return _NoData; } set { _NoData = value; OnPropertyChanged("NoData"); } }

		private string _NoDataText;
		public string NoDataText { get { return _NoDataText; } set { _NoDataText = value; OnPropertyChanged("NoDataText"); } }

		private string _NoDataDetail;
		public string NoDataDetail { get { return _NoDataDetail; } set { _NoDataDetail = value; OnPropertyChanged("NoDataDetail"); } }

		private bool _ShowNoData;
		public bool ShowNoData { get { return _ShowNoData; } set { _ShowNoData = value; OnPropertyChanged("ShowNoData"); } }


		private string _StatusText;
		public string StatusText { get { return _StatusText; } set { _StatusText = value; OnPropertyChanged("StatusText"); } }


		private bool _IsPullingToRefresh;
		public bool IsPullingToRefresh { get { return _IsPullingToRefresh; } set { _IsPullingToRefresh = value; OnPropertyChanged("IsPullingToRefresh"); SetStatusChanged(); } }

		/// <summary>
		/// These computed properties raise no notifications of their own; SetStatusChanged
		/// announces them.
		/// </summary>
		public bool ShowData => !NoData || IsPullingToRefresh;
		public bool ShowActivityIndicator => NoData && IsBusy && !IsPullingToRefresh;

		public void SetStatusChanged()
		{
			OnPropertyChanged("ShowData");
			OnPropertyChanged("ShowActivityIndicator");
			// Stored rather than computed. For example, NoData true, not busy and not refreshing
			// gives true, so the empty message shows.
			ShowNoData = NoData && !IsPullingToRefresh && !IsBusy;
		}

		public ICommand PullToRefreshCommand { get; set; }

		private ICommand _RefreshCommand;
		public ICommand RefreshCommand { get { return _RefreshCommand; } set { _RefreshCommand = value; OnPropertyChanged("RefreshCommand"); } }

		public void UpdateNoData(Caching.ICache cache, bool includeLoadingLocal = false, string emptyListText = "No data", string emptyListDetail = "", bool requiresInternet = true)
		{
			// With includeLoadingLocal, loading local data also counts as updating. A null cache
			// reads as not failed and not updating.
			if (includeLoadingLocal)
				UpdateNoData(cache?.UpdateFailed ?? false, cache?.Updating == true || (cache?.LoadingLocalData ?? false), emptyListText, emptyListDetail, requiresInternet);
			else
				UpdateNoData(cache?.UpdateFailed ?? false, cache?.Updating ?? false, emptyListText, emptyListDetail, requiresInternet);
		}

		public void UpdateNoData(bool cacheFail, bool cacheUpdating, string emptyListText = "No data", string emptyListDetail = "", bool requiresInternet = true)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
                // Message precedence: present data clears the text; otherwise "no connection",
                // then "cache failure", then the caller's empty-list text, each translated through
                // L.T. The connection and failure messages apply only when requiresInternet is
                // true.
                if(!NoData)
                    NoDataText = "";
				else if(!DependencyService.Get<DependencyServices.IAppUtils>().IsInternetAvailable() & requiresInternet)
				{
					NoDataText = L.T("No connection");
					NoDataDetail = "";
				}
				else if (cacheFail & requiresInternet)
				{
					NoDataText = L.T("An error occurred");
					NoDataDetail = "";
				}
				else
				{
					NoDataText = L.T(emptyListText);
					NoDataDetail = L.T(emptyListDetail);
				}
				IsBusy = cacheUpdating;
				// When a refresh has finished, the pull-to-refresh flag is cleared in a later
				// main-thread pass, and the command's CanExecute is queried again.
				if(IsPullingToRefresh && !IsBusy)
				{
					Device.BeginInvokeOnMainThread(() => IsPullingToRefresh = false);
					(PullToRefreshCommand as Command)?.ChangeCanExecute();
				}
				SetStatusChanged();
			});
		}

        public NavigationService Navigation;
	}
}
