/*
 * A service agreement with its own ID and name, the ID and name of its company, and a section ID.
 */
namespace FM.Service
{
	public class RPC_ServiceAgreement
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public int CompanyMasterID { get; set; }
		public string CompanyName { get; set; }
		public int SectionMasterID { get; set; }
	}
}
