/*
 * Names due-date filters for work orders; None is zero, the default.
 */
namespace FM.PreventiveMaintenance.Utilities
{
	public enum WorkOrderDueFilterEnum
	{
		None,
		Overdue,
		Today,
		Tomorrow,
		ThisWeek,
		ThisMonth
	}
}
