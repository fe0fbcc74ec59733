/*
 * Places a room by its own master ID and those of its building and floor.
 */
namespace FM.Service
{
	public class RoomInfo
	{
		public int MasterID { get; set; }
		public int BuildingMasterId { get; set; }
		public int FloorMasterId { get; set; }
	}
}
