/*
 * A company with master ID, name, CVR, description, Disclipine text, a HasAnyAccess flag and the
 * IDs of its related regions.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class RPC_Company
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string CVR { get; set; }
		public string Description { get; set; }
		public string Disclipine { get; set; }
		public bool HasAnyAccess { get; set; }
		public List<int> RelatedRegionIDs { get; set; }
	}
}
