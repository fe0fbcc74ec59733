/*
 * Holds building, floor and room master IDs for filtering assets.
 */
namespace FM.Service
{
	public class AssetFilter
	{
		public int BuildingMasterId { get; set; }
		public int FloorMasterId { get; set; }
		public int RoomMasterId { get; set; }
	}
}
