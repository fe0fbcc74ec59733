/*
 * PreventivePlanMobile is declared with an empty body.
 */
namespace FM.Service
{
	public class PreventivePlanMobile
	{
	}
}
