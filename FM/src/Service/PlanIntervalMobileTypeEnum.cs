/*
 * Numbers plan interval kinds 1 to 4; zero matches no member.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum PlanIntervalMobileTypeEnum
	{
		Week = 1,
		Month = 2,
		Year = 3,
		FixedInterval = 4,
	}
}
