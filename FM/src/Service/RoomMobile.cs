/*
 * Describes a room: IDs of the room, building and floor, name and number texts, ready-made
 * category, floor, area and asset-count texts, a colour as a string and help-desk object info.
 * SelectRoomFromListPage sends a newly created one to mean all rooms.
 */
namespace FM.Service
{
	public class RoomMobile
	{
		public int MasterID { get; set; }
		public int BuildingMasterId { get; set; }
		public int FloorMasterId { get; set; }
		public string Name { get; set; }
		public string RoomName { get; set; }
		public string RoomNumber { get; set; }
		public string CategoryText { get; set; }
		public string FloorText { get; set; }
		public string AreaText { get; set; }
		public string AssetCountText { get; set; }
		public string Color { get; set; }
		public HelpdeskObjectInfo HelpdeskInfo { get; set; }
	}
}
