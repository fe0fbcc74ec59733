/*
 * Holds two ids, FloorMasterID and DrawingMasterID, with no logic.
 */
namespace FM.Service
{
	public class SignPosition
	{
		public int FloorMasterID { get; set; }
		public int DrawingMasterID { get; set; }
	}
}
