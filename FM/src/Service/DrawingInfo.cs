/*
 * DrawingInfo is declared with no properties, so it carries nothing.
 */
namespace FM.Service
{
	public class DrawingInfo
	{
	}
}
