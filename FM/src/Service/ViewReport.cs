/*
 * Declares an empty type, used as the type of RoomReport.Report.
 */
namespace FM.Service
{
	public class ViewReport
	{
	}
}
