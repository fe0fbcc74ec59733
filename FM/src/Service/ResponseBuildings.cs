/*
 * Wraps the list of BuildingInfo that a buildings response carries.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class ResponseBuildings
	{
		public List<BuildingInfo> Buildings { get; set; }
	}
}
