/*
 * AssetListItem is declared here without any properties or fields.
 */
namespace FM.Service
{
	public class AssetListItem
	{
	}
}
