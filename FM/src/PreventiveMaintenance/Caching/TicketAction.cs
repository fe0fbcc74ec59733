/*
 * Defines the payload of a queued ticket action and the action that submits it. The constructor
 * stamps the ticket with a new GUID and the reporter's contact details. In help-desk mode, Process
 * sends Create and Edit through SubmitTicketMobile. Otherwise, Create, Edit and Delete go through
 * the custom service first and are retried through WS.S on its error.
 */
using System;
using Common.Caching.Synchronization;
using FM.Database;
using FM.Service;

namespace FM.PreventiveMaintenance.Caching
{
    public class TicketActionWrapper
    {
        public TicketMobile TicketMobile;
        public TicketMobileAction Action = TicketMobileAction.Edit;
    }

    public class TicketAction : SyncAction<TicketActionWrapper>
    {
        /// <summary>
        /// Parameterless constructor are required for synchronizing
        /// </summary>
        public TicketAction()
        {
        }

        public TicketAction(TicketMobile helpDesk, TicketMobileAction action = TicketMobileAction.Edit)
        {
            // The same GUID is kept as ObjectGuid so the queued action can be matched to its
            // ticket.
            helpDesk.GUID = Guid.NewGuid().ToString();
            ObjectGuid = helpDesk.GUID;

            // In help-desk mode contact details come from Settings, including the region;
            // otherwise they come from the logged-in user's data and the region is set to 0.
            if (WS.IsHelpDesk)
            {
                helpDesk.UserEmail = Settings.UserEmail;
                helpDesk.UserPhoneNo = Settings.UserPhoneNo;
                helpDesk.UserName = Settings.UserName;
                helpDesk.RegionMasterID = Settings.RegionMasterId;
            }
            else
            {
                helpDesk.UserEmail = global::Common.Models.UserData.Email;
                helpDesk.UserPhoneNo = global::Common.Models.UserData.PhoneNumber;
                helpDesk.UserName = global::Common.Models.UserData.DisplayedName;
                helpDesk.RegionMasterID = 0;
            }

            // Created records the local time at which the action was built.
            this.Created = DateTime.Now;
            Data = new TicketActionWrapper { TicketMobile = helpDesk, Action = action };
            ObjectID = helpDesk.MasterID;
        }

        public override void Process()
        {
            switch (Data.Action)
            {
                case TicketMobileAction.Create:
                case TicketMobileAction.Edit:
                    if (WS.IsHelpDesk)
                    {
                        WS.S.BeginSubmitTicketMobile(Data.TicketMobile, (e, x) => DispatchProcessFailedEvent(e), r => DispatchProcessSucceededEvent());
                    }
                    else
                    {
                        // The custom service's error triggers the retry; only the retry's own
                        // error raises the failure event.
                        WS.GetCustomService(Auth).BeginUpdateTicket(Data.TicketMobile, delegate(Exception exception, System.Xml.Linq.XElement xml)
                        {
                            WS.S.BeginUpdateTicket(Data.TicketMobile, (e, x) => DispatchProcessFailedEvent(e), r => DispatchProcessSucceededEvent());
                        }, response => DispatchProcessSucceededEvent());
                    }
                    break;
                case TicketMobileAction.Delete:
                    // Delete uses the same fallback in either mode, with no help-desk branch.
                    WS.GetCustomService(Auth).BeginDeleteTicket(Data.TicketMobile, delegate(Exception exception, System.Xml.Linq.XElement xml)
                    {
                        WS.S.BeginDeleteTicket(Data.TicketMobile, (e, x) => DispatchProcessFailedEvent(e), r => DispatchProcessSucceededEvent());
                    }, response => DispatchProcessSucceededEvent());
                    break;
            }
        }
    }
}
