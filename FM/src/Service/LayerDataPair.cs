/*
 * LayerDataPair has no fields or properties, so it carries no data.
 */
namespace FM.Service
{
	public class LayerDataPair
	{
	}
}
