/*
 * Carries a realm ID, the button text, text, URL and helper link of an external login, and one
 * further URL.
 */
namespace FM.Service
{
	public class MobileCyvaNixInstanceSettings
	{
		public int RealmID { get; set; }
		public string ExternalLoginButtonText { get; set; }
		public string ExternalLoginText { get; set; }
		public string ExternalLoginUrl { get; set; }
		public string ExternalLoginHelperLink { get; set; }
		public string CalbedexIDUrl { get; set; }
	}
}
