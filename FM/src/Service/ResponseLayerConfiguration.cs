/*
 * ResponseLayerConfiguration is declared without members.
 */
namespace FM.Service
{
	public class ResponseLayerConfiguration
	{
	}
}
