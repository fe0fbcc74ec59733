/*
 * PlacementResponse has no members and carries no data.
 */
namespace FM.Service
{
	public class PlacementResponse
	{
	}
}
