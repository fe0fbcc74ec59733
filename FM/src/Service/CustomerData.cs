/*
 * Carries a customer's help-desk configuration: whether it has a help desk, which reporter fields
 * are required, contact texts, the logo as raw bytes and feature flags.
 * Settings.UpdateFromCustomerData takes over all of these except HasHelpdesk, RequireName and
 * RequirePhoneNumber, and writes the logo to a file.
 */
namespace FM.Service
{
	public class CustomerData
	{
		public bool HasHelpdesk { get; set; }
		public bool RequireName { get; set; }
		public bool RequirePhoneNumber { get; set; }
		public string ServiceCenterName { get; set; }
		public string CustomerAddress { get; set; }
		public string CustomerPhoneNo { get; set; }
		public string CustomerEmail { get; set; }
		public string EmergencyPhoneNo { get; set; }
		public string CustomerReceiptText { get; set; }
		public byte[] CompanyLogo { get; set; }
		public bool IncludeExtendedInfo { get; set; }
		public bool HasContactInfo { get; set; }
		public bool HasRightsToComplain { get; set; }
		public bool IsQREnabled { get; set; }
		public bool ShowQRButtonHelpDesk { get; set; }
		public bool RequiresCameraFix { get; set; }
	}
}
