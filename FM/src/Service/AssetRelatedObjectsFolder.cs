/*
 * Groups the history, upcoming and recurring work orders and the service agreements of an asset,
 * each as a list of WorkOrderListItem.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class AssetRelatedObjectsFolder
	{
		public List<WorkOrderListItem> HistoryWorkOrders { get; set; }
		public List<WorkOrderListItem> UpcomingWorkOrders { get; set; }
		public List<WorkOrderListItem> RecurringWorkOrders { get; set; }
		public List<WorkOrderListItem> ServiceAgreements { get; set; }
	}
}
