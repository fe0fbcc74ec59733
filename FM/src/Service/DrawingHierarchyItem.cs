/*
 * DrawingHierarchyItem is empty and holds no values.
 */
namespace FM.Service
{
	public class DrawingHierarchyItem
	{
	}
}
