/*
 * Names asset actions; Unknown through AddReportingForAsset share the values 0 to 7 with
 * AssetActionEnum, and two more actions follow.
 */
namespace FM.Assets.Caching
{
    public enum AssetMobileAction
    {
        Unknown,
        
        Edit,

        Delete,

        AddEnergyMeasurement,

        ShowCompletedTask,

        ShowUpcomingTasks,

        AddTaskForAsset,

        AddReportingForAsset,

        ShowRecurringWorkOrders,

        ShowServiceAgreements
    }
}
