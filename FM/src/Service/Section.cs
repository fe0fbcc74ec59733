/*
 * A named, described item keyed by MasterID, with no logic.
 */
namespace FM.Service
{
	public class Section
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
}
