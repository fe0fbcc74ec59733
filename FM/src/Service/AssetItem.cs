/*
 * AssetItem has no members; an instance carries no data.
 */
namespace FM.Service
{
	public class AssetItem
	{
	}
}
