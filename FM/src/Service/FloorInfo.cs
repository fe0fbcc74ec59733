/*
 * FloorInfo has an empty body and no members.
 */
namespace FM.Service
{
	public class FloorInfo
	{
	}
}
