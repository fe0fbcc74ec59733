/*
 * Names asset actions numbered 0 to 7, the same as the first eight members of AssetMobileAction.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum AssetActionEnum
	{
		Unknown,
		Edit,
		Delete,
        AddEnergyMeasurement,
        ShowCompletedTask,
        ShowUpcomingTasks,
        AddTaskForAsset,
        AddReportingForAsset
    }
}
