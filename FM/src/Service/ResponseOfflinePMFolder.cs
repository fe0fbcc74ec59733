/*
 * ResponseOfflinePMFolder has an empty body and carries no data.
 */
namespace FM.Service
{
	public class ResponseOfflinePMFolder
	{
	}
}
