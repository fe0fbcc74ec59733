/*
 * Names drawing hierarchy kinds, from Building 0 through Infrastructure 5.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum DrawingHierarchyTypeEnum
	{
		Building,
		Level,
		Drawing,
		Grouping,
		LevelCut,
		Infrastructure,
    }
}
