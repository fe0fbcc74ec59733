/*
 * Queues a help-desk service request for submission. The filling constructor stamps it with a new
 * GUID and the current user's details from Settings. Process later sends it through the web
 * service and raises the failed or succeeded event when the call completes.
 */
using System;
using Common.Caching.Synchronization;
using FM.Database;
using FM.Service;

namespace HelpDesk.Caching
{
    public class ReportingAction : SyncAction<HelpDeskServiceRequest>
    {
        public ReportingAction()
        {
        }

        public ReportingAction(HelpDeskServiceRequest reporting)
        {
            reporting.GUID = Guid.NewGuid().ToString();
            reporting.UserEmail = Settings.UserEmail;
            reporting.UserPhoneNo = Settings.UserPhoneNo;
            reporting.UserName = Settings.UserName;
            reporting.RegionMasterId = Settings.RegionMasterId;

            Data = reporting;
            ObjectID = 0;
            Created = DateTime.Now;
        }

        public override void Process()
        {
            // If no email was captured, Settings is tried again; with neither set, Process returns
            // without sending or raising any event.
            if (string.IsNullOrEmpty(Data.UserEmail))
            {
                if (string.IsNullOrEmpty(Settings.UserEmail))
                    return;
                Data.UserEmail = Settings.UserEmail;
            }

            WS.S.BeginSubmitServiceRequest(Data, (e, xml) => DispatchProcessFailedEvent(e), r => DispatchProcessSucceededEvent());
        }
    }
}
