/*
 * Stores a topic's rules as plain properties: for buildings, room types, asset classifications and
 * lots, a flag for relating to all of them sits beside an id or name list; nothing here checks
 * that flags and lists agree, and each list is null until set.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class TopicMobile
	{
		public int MasterId { get; set; }
		public string Name { get; set; }
		public bool RoomRequired { get; set; }
		public bool ValidForAllBuildings { get; set; }
		public List<int> ValidForBuildingIds { get; set; }
		public bool HasRoomRelation { get; set; }
		public bool RelateToAllRoomTypes { get; set; }
		public List<string> RoomTypes { get; set; }
		public bool HasAssetRelation { get; set; }
		public bool RelateToAllClassifications { get; set; }
		public List<int> ClassificationMasterIds { get; set; }
		public List<string> ClassificationNames { get; set; }
		public bool HasLotRelation { get; set; }
		public bool RelateToAllLots { get; set; }
		public List<int> RelatedLotMasterIds { get; set; }
	}
}
