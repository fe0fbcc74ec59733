/*
 * Numbers work order types 1 to 4; the default zero matches none.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum WorkOrderTypeEnum
	{
		Preventive = 1,
		Replacement = 2,
		Urgent = 3,
		ServiceOrder = 4
	}
}
