/*
 * AssetFolder is declared with no members and so holds nothing.
 */
namespace FM.Service
{
	public class AssetFolder
	{
	}
}
