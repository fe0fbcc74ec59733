/*
 * Wraps a help-desk record in a queued sync action and sends it to the server when processed. For
 * Edit, the custom service is tried first. If it reports an error, the update is retried through
 * WS.S, whose own error alone raises the failure event, while success on either path raises the
 * success event.
 */
using System;
using Common.Caching;
using Common.Caching.Synchronization;
using FM.Database;
using FM.Service;

namespace FM.PreventiveMaintenance.Caching
{
    public class HelpDeskAction : SyncAction<HelpDeskActionWrapper>
    {
        /// <summary>
        /// Parameterless constructor are required for synchronizing
        /// </summary>
        public HelpDeskAction()
        {
        }

        public HelpDeskAction(HelpDeskMobile helpDesk, HelpDeskMobileAction action = HelpDeskMobileAction.Edit)
        {
            // The new GUID is written onto the caller's object itself, so the caller's object
            // carries the same GUID as the queued copy.
            helpDesk.GUID = Guid.NewGuid().ToString();
            Data = new HelpDeskActionWrapper { HelpDeskMobile = helpDesk, Action = action };
            ObjectID = helpDesk.MasterID;
        }

        public override void Process()
        {
            switch (Data.Action)
            {
                case HelpDeskMobileAction.Edit:
                    WS.GetCustomService(Auth).BeginUpdateHelpDesk(Data.HelpDeskMobile, delegate(Exception exception, System.Xml.Linq.XElement xml)
                    {
                        WS.S.BeginUpdateHelpDesk(Data.HelpDeskMobile, (e, x) => DispatchProcessFailedEvent(e), r => DispatchProcessSucceededEvent());
                    }, response => DispatchProcessSucceededEvent());
                    break;
            }
        }
    }
}
