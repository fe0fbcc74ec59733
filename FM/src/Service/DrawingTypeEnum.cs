/*
 * Numbers drawing types with gaps: 0 to 5 first, then 20, 21 and 30.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum DrawingTypeEnum
	{
		Drawing = 0,
		FloorPlan = 1,
		CeilingPlan = 2,
		EngineeringPlan = 3,
		AreaPlan = 4,
		Elevation = 5,
		Section = 20,
		Detail = 21,
		Sheet = 30
	}
}
