/*
 * ProductFilter defines no properties, so it filters by nothing.
 */
namespace FM.Service
{
	public class ProductFilter
	{
	}
}
