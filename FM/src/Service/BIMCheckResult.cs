/*
 * BIMCheckResult has no members, so it transports no values.
 */
namespace FM.Service
{
	public class BIMCheckResult
	{
	}
}
