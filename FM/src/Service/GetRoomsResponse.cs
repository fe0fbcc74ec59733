/*
 * GetRoomsResponse is declared without any fields or properties.
 */
namespace FM.Service
{
	public class GetRoomsResponse
	{
	}
}
