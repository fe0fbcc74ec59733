/*
 * Opens the platform share sheet for a local file once storage permission is granted. Otherwise it
 * shows an alert offering to open the permission settings. Both outcomes are posted to the main
 * thread because they touch the UI.
 */
using System;

using Xamarin.Forms;

using Common.Utilities;

namespace Common.DependencyServices
{
	public static class AppUtils
	{
		/// <summary>
		/// Because this is async void, callers cannot await it or catch exceptions from the
		/// permission request.
		/// </summary>
		public static async void OpenShareSheet (string fileName, string localFilePath)
		{
			var permission = await Common.DependencyServices.PermissionUtil.RequestPermission (Permission.Storage);
			if (permission) {
				Device.BeginInvokeOnMainThread (() => {
					DependencyServiceFactory.AppUtils.OpenShareSheet(fileName, localFilePath);
				});
			} else {
				Device.BeginInvokeOnMainThread (
					() => ShowPermissionDeniedAlert ()
				);
			}
		}

		private static async void ShowPermissionDeniedAlert ()
		{
			string message = L.T("Allow the app to access your external storage in order to share files. Change permission in Settings and try again.");
			// DisplayAlert returns true only when the accept button, "Open Settings", is tapped.
			var accepted = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert (L.T("Access denied"), message, L.T("Open Settings"), L.T("Cancel"));
			if (accepted)
				PermissionUtil.OpenPermissionSettings ();
		}
	}
}
