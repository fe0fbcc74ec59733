/*
 * BuildingPageInfo is declared with an empty body and carries no data.
 */
namespace FM.Service
{
	public class BuildingPageInfo
	{
	}
}
