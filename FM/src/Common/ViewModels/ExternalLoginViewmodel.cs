/*
 * Exchanges an SSO token for auth through the ID service, persists it in UserData and raises
 * AuthReceived. On failure it raises LoginFailed with a fixed message.
 */
using System;
using Common.ViewModels;
using CalbedexID.ClientLib.Portable;
using Xamarin.Forms;
using FM.Common;
using FM.Common.Models;
using Common.Models;

namespace FM.Common.ViewModels
{
	public class ExternalLoginViewModel : ViewModelBase
	{
		private bool _IsProcessing;

		public event EventHandler<string> LoginFailed;

		/// <summary>
		/// A bindable flag that TokenReceived neither sets nor clears.
		/// </summary>
		public bool IsProcessing
		{
			get => _IsProcessing;
			set
			{
				if (value == _IsProcessing)
				{
					return;
				}

				_IsProcessing = value;
				OnPropertyChanged(nameof(IsProcessing));
			}
		}

		public void TokenReceived(string token)
		{
			CalbedexID.ClientLib.Portable.ServiceConnection.GetService().BeginGetAuthFromSSOToken(token, CyvaNixSettings.Instance.RealmID,
				(e, x) => DispatchLoginFailed("User could not be logged in"),
				(response) =>
				{
					// The auth is saved before AuthReceived fires, so subscribers find it already
					// persisted.
					UserData.Auth = response.Auth;
					UserData.SaveSettings();

					AuthReceived?.Invoke(this, null);
				}
			);
		}

		private void DispatchLoginFailed(string msg)
		{
			LoginFailed?.Invoke(this, msg);
		}

		public event EventHandler AuthReceived;
	}
}
