/*
 * Numbers help desk states with gaps; each value equals the same-named member of
 * WorkOrderStatusEnum.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum HelpDeskStatusEnum
	{
		New = 1,
		Started = 2,
		Completed = 4,
		Rejected = 5,
		Unknown = 9,
	}
}
