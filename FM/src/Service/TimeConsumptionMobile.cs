/*
 * Declares an empty type in FM.Service with no members.
 */
namespace FM.Service
{
	public class TimeConsumptionMobile
	{
	}
}
