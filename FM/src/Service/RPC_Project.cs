/*
 * A project with master ID, name, description and the IDs of its related regions.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class RPC_Project
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public List<int> RelatedRegionIDs { get; set; }
	}
}
