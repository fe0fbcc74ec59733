/*
 * MeasurementMobile is declared here with no members.
 */
namespace FM.Service
{
	public class MeasurementMobile
	{
	}
}
