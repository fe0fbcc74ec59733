/*
 * Numbers priorities as High 1, Medium 2, Low 3; zero matches none.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum WorkOrderPriorityEnum
	{
		High = 1,
		Medium = 2,
		Low = 3
	}
}
