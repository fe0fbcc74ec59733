/*
 * Describes a building: its names, address, detail, estate and location names, image URL, a
 * latitude and longitude plus a list of coordinates, and the lists of topic, region and
 * contact-person IDs related to it. Flags tell whether it contains rooms, whether the user has
 * access to it, whether it appears in the help desk and whether it has 3D data; BIM_BuildingBaseID
 * and LayerData complete it.
 */
using System.Collections.Generic;
using FM.Service.Topologies;

namespace FM.Service
{
	public class BuildingInfo
	{
		public int MasterID { get; set; }
		public string Name { get; set; }
		public string NameAndAlternativeName { get; set; }
		public string Address { get; set; }
		public string Detail { get; set; }
		public string EstateName { get; set; }
		public string LocationName { get; set; }
		public string ImageURL { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public List<Coordinate> Coordinates { get; set; }
		public List<int> AvailableTopicMasterIds { get; set; }
		public List<int> RelatedRegionIDs { get; set; }
		public List<int> RelatedContactPersonMasterIDs { get; set; }
		public List<int> RelatedSuppliersContactPersonMasterIDs { get; set; }
		public bool ContainsRooms { get; set; }
		public bool HasAccessTo { get; set; }
		public bool ShowInHelpDesk { get; set; }
		public bool Has3D { get; set; }
		public int BIM_BuildingBaseID { get; set; }
		public List<LayerFieldInstanceMobile> LayerData { get; set; }
	}
}
