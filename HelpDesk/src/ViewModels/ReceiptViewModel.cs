/*
 * Shows the receipt for a ticket while sending it. The constructor copies the details from the
 * ticket editor, marks itself busy, subscribes to the shared TicketAction outbox and queues a
 * create action. Outbox events are matched by ObjectGuid, so only this ticket's outcome changes
 * Status. A send clears IsBusy; a failure or no internet raises UnableToSend. Retry fires the
 * outbox again with errors cleared. SaveForLater and DisposeViewModel unsubscribe without removing
 * the queued action.
 */
using System;
using System.Windows.Input;
using Common.Caching.Synchronization;
using Common.Utilities;
using Common.ViewModels;

using FM.Common.ViewModels;
using FM.Database;
using FM.PreventiveMaintenance.Caching;
using FM.Service;

namespace HelpDesk.ViewModels
{
    public class ReceiptViewModel : ViewModelBase
    {
        /// <summary>
        /// The queued action; its ObjectGuid identifies this ticket in outbox events.
        /// </summary>
        private TicketAction reportingAction;
        private string _sentDate;
        private string _requestObject;
        private string _requestTopic;
        private string _requestDescription;
        private string _status;

        public event EventHandler HomeClicked;
        public event EventHandler UnableToSend;

        public ICommand HomeCommand { get; private set; }

        public string SentDate
        {
            get { return _sentDate; }
            set
            {
                // Ordinal comparison skips the change notification when the text is unchanged,
                // including null to null.
                if (string.Equals(_sentDate, value, StringComparison.Ordinal))
                    return;

                _sentDate = value;
                OnPropertyChanged();
            }
        }

        public string RequestObject
        {
            get { return _requestObject; }
            set
            {
                if (string.Equals(_requestObject, value, StringComparison.Ordinal))
                    return;

                _requestObject = value;
                OnPropertyChanged();
            }
        }

        public string RequestTopic
        {
            get { return _requestTopic; }
            set
            {
                if (string.Equals(_requestTopic, value, StringComparison.Ordinal))
                    return;

                _requestTopic = value;
                OnPropertyChanged();
            }
        }

        public string RequestDescription
        {
            get { return _requestDescription; }
            set
            {
                if (string.Equals(_requestDescription, value, StringComparison.Ordinal))
                    return;

                _requestDescription = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                if (string.Equals(_status, value, StringComparison.Ordinal))
                    return;

                _status = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from Settings on every get; no change notification is raised for it.
        /// </summary>
        public string ReceiptMessage => Settings.CustomerReceiptText;

        public ReceiptViewModel(EditTicketViewModel addReporting)
        {
            PageTitle = L.T("Receipt");

            HomeCommand = new ClickCommand(() =>
            {
                HomeClicked?.Invoke(this, null);
            });

            // The local time when the receipt opens, as two-digit day, month and year with 24-hour
            // time.
            SentDate = DateTime.Now.ToString("dd-MM-yy HH:mm");
            // QR tickets show the object's description; other tickets show the building name.
            RequestObject = addReporting.IsQrObject ? addReporting.QrObject.PrettyDescription.ToString() : addReporting.BuildingName;
            RequestTopic = addReporting.TopicName;
            RequestDescription = addReporting.Description;
            Status = L.T("Sending...");

            IsBusy = true;

            reportingAction = new TicketAction(addReporting.TicketMobile, TicketMobileAction.Create);
            // Handlers are attached before AddAction, so any event raised while the action is
            // added is still caught.
            Outbox<TicketAction>.Instance.Sent += OutboxActionSent;
            Outbox<TicketAction>.Instance.Failed += OutboxActionFailed;
            Outbox<TicketAction>.Instance.NoInternet += NoInternetDetected;

            Outbox<TicketAction>.Instance.AddAction(reportingAction);
        }

        private void NoInternetDetected(object sender, EventArgs e)
        {
            // NoInternet carries no action, so whether this ticket's GUID is still in the outbox
            // decides whether it concerns this receipt.
            if (!Outbox<TicketAction>.Instance.ContainsAction(reportingAction.ObjectGuid))
                return;

            UnableToSend?.Invoke(this, EventArgs.Empty);
            Status = L.T("Error");
        }

        private void OutboxActionFailed(object sender, TicketAction action)
        {
            if (action.ObjectGuid != reportingAction.ObjectGuid)
                return;

            UnableToSend?.Invoke(this, EventArgs.Empty);
            Status = L.T("Error");
        }

        private void OutboxActionSent(object sender, TicketAction action)
        {
            if (action.ObjectGuid != reportingAction.ObjectGuid)
                return;

            // IsBusy stays true on failure; only a successful send clears it.
            IsBusy = false;
            Status = L.T("The ticket has been sent");
        }

        /// <summary>
        /// Detaches from the shared outbox singleton, whose handlers would otherwise keep this view
        /// model reachable and updating.
        /// </summary>
        public override void DisposeViewModel()
        {
            Outbox<TicketAction>.Instance.Sent -= OutboxActionSent;
            Outbox<TicketAction>.Instance.Failed -= OutboxActionFailed;
            Outbox<TicketAction>.Instance.NoInternet -= NoInternetDetected;
        }

        public void Retry()
        {
            // Fire is called on the shared outbox with no reference to this ticket; its outcome
            // still arrives through the handlers above.
            Outbox<TicketAction>.Instance.Fire(clearErrors: true);
        }

        public void SaveForLater()
        {
            // Detaching after setting Status means later outbox events no longer update this
            // receipt.
            Status = L.T("The ticket has been saved for later. It will be sent automatically the next time the app is opened and has internet");
            DisposeViewModel();
        }
    }
}
