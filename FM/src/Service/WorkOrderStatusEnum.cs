/*
 * Numbers work order states 1 to 15 with no member for 3; declared order differs from numeric
 * order, as RejectedByExternal 6 follows OrderedApprovedByExternal 12.
 */
using System.Reflection;

namespace FM.Service
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum WorkOrderStatusEnum
	{
		New = 1,
		Started = 2,
		Completed = 4,
		Rejected = 5,
		StartedExternal = 8,
		Unknown = 9,
		NewAwaitingOrder = 10,
		OrderedAwaitingExternal = 11,
		OrderedApprovedByExternal = 12,
		RejectedByExternal = 6,
		WaitingForApproval = 7,
		ExternalCompletionRejected = 13,
        EmployeeCompletedAwaitingDispatcher = 14,
        EmployeeCompletionRejected = 15,
    }
}
