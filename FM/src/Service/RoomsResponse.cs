/*
 * Holds one page of rooms and a flag that marks it as the last page.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class RoomsResponse
	{
		public List<RoomMobile> Rooms { get; set; }
		public bool IsLastPage { get; set; }
	}
}
