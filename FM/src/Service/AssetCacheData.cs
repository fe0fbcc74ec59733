/*
 * Declares AssetCacheData as a class with no members, so it carries no data.
 */
namespace FM.Service
{
	public class AssetCacheData
	{
	}
}
