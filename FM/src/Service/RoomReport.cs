/*
 * Pairs a room with its view report as two plain settable properties.
 */
namespace FM.Service
{
	public class RoomReport
	{
		public RoomMobile Room { get; set; }
		public ViewReport Report { get; set; }
	}
}
