/*
 * GetRoomPolygonMeshResult defines no members and transports no data.
 */
namespace FM.Service
{
	public class GetRoomPolygonMeshResult
	{
	}
}
