/*
 * Describes a lot by master ID, its names, estate and location names, a latitude and longitude and
 * a coordinate list, the same location fields that BuildingInfo has.
 */
using System.Collections.Generic;
using FM.Service.Topologies;

namespace FM.Service
{
	public class LotMobile
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string NameAndAlternativeName { get; set; }
		public string EstateName { get; set; }
		public string LocationName { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public List<Coordinate> Coordinates { get; set; }
	}
}
