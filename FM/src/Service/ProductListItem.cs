/*
 * ProductListItem is an empty class and holds no values.
 */
namespace FM.Service
{
	public class ProductListItem
	{
	}
}
