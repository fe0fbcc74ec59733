/*
 * The help-desk app's settings: the reporter's contact data, the customer it signed in to and the
 * customer's configuration from the server. Like UserData, one private instance persists the
 * static properties through SettingsBase and the IAppSettings dependency service. The e-mail and
 * customer are UserData's, which the outbox and the error report read.
 */
using System;
using System.IO;
using Common.DependencyServices;
using Common.Models;
using FM.Service;

namespace FM.Database
{
	public class Settings : SettingsBase
	{
		private static readonly Settings Instance = new Settings();

		public Settings() : base(typeof(Settings)) { }

		public static bool IsHelpDesk { get; set; }
		public static bool UpgradedService { get; set; }
		public static string ClientBaseUrl { get; set; }
		public static string CustomerID { get => UserData.CustomerID; set => UserData.CustomerID = value; }
		public static string HelpDeskID { get; set; }
		public static int RegionMasterId { get; set; }
		public static string UserEmail { get => UserData.Email; set => UserData.Email = value; }
		public static string UserName { get; set; }
		public static string UserPhoneNo { get; set; }

		public static bool HasAccountInfoBeenLoaded { get; set; }
		public static string ServiceCenterName { get; set; }
		public static string CustomerAddress { get; set; }
		public static string CustomerPhoneNo { get; set; }
		public static string CustomerEmail { get; set; }
		public static string EmergencyPhoneNo { get; set; }
		public static string CustomerReceiptText { get; set; }
		public static string CompanyLogo { get; set; } = "";
		public static bool IncludeExtendedInfo { get; set; }
		public static bool HasContactInfo { get; set; }
		public static bool HasRightsToComplain { get; set; }
		public static bool IsQREnabled { get; set; }
		public static bool ShowQRButtonHelpDesk { get; set; }
		public static bool RequiresCameraFix { get; set; }

		public static bool IsLoggedIn => !string.IsNullOrEmpty(UserEmail) && !string.IsNullOrEmpty(CustomerID);

		public static event EventHandler CustomerDataUpdated;

		public static void SaveSettings()
		{
			Instance.Save();
		}

		public static void LoadSettings()
		{
			Instance.Load();
		}

		/// <summary>
		/// Takes over the customer's configuration, stores the company logo as a file under the
		/// root folder, saves and raises CustomerDataUpdated.
		/// </summary>
		public static void UpdateFromCustomerData(CustomerData data)
		{
			ServiceCenterName = data.ServiceCenterName;
			CustomerAddress = data.CustomerAddress;
			CustomerPhoneNo = data.CustomerPhoneNo;
			CustomerEmail = data.CustomerEmail;
			EmergencyPhoneNo = data.EmergencyPhoneNo;
			CustomerReceiptText = data.CustomerReceiptText;
			IncludeExtendedInfo = data.IncludeExtendedInfo;
			HasContactInfo = data.HasContactInfo;
			HasRightsToComplain = data.HasRightsToComplain;
			IsQREnabled = data.IsQREnabled;
			ShowQRButtonHelpDesk = data.ShowQRButtonHelpDesk;
			RequiresCameraFix = data.RequiresCameraFix;

			CompanyLogo = "";
			if (data.CompanyLogo != null && data.CompanyLogo.Length > 0)
			{
				CompanyLogo = "CompanyLogo.png";
				var fileSystem = DependencyServiceFactory.FileSystem;
				fileSystem.WriteAllBytes(Path.Combine(fileSystem.RootFolderPath, CompanyLogo), data.CompanyLogo);
			}

			HasAccountInfoBeenLoaded = true;
			SaveSettings();
			CustomerDataUpdated?.Invoke(null, EventArgs.Empty);
		}
	}
}
