/*
 * AssetReport is an empty class with no fields or properties.
 */
namespace FM.Service
{
	public class AssetReport
	{
	}
}
