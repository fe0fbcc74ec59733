/*
 * Identifies a help-desk item by its master ID and its GUID.
 */
namespace FM.Service
{
	public class HelpDeskMobile
	{
		public int MasterID { get; set; }
		public string GUID { get; set; }
	}
}
