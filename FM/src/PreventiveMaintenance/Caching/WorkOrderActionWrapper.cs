/*
 * Carries the payload of a work-order sync action: the work order, a time-consumption record and
 * the action, which defaults to Edit.
 */
using System;
using Common.Caching.Synchronization;
using FM.Service;

namespace FM.PreventiveMaintenance.Caching
{
    public class WorkOrderActionWrapper
    {
        public WorkOrderMobile WorkOrderMobile;
        public TimeConsumptionMobile TimeConsumptionMobile;
        public WorkOrderMobileAction Action = WorkOrderMobileAction.Edit;
    }
}
