/*
 * Lists the pending ticket actions from the shared ticket outbox as searchable items ordered by
 * status. The list is rebuilt, with its empty-state status, whenever the outbox raises Changed.
 * The subscription made in the constructor is removed only by DisposeViewModel. Until then, the
 * shared outbox keeps a reference to this view model and keeps updating it. Pull to refresh fires
 * the outbox and then rebuilds the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Caching.Synchronization;
using Common.Utilities;
using Common.ViewModels;
using FM.PreventiveMaintenance.Caching;

namespace HelpDesk.ViewModels
{
    public class OutboxViewModel : ViewModelSearchable<OutboxItem>
    {
        /// <summary>
        /// Always resolves the shared outbox instance, so every use of Outbox in this class refers
        /// to the same object.
        /// </summary>
        Outbox<TicketAction> Outbox => Outbox<TicketAction>.Instance;

        private ICommand _refreshListCommand;

        public OutboxViewModel()
        {
            PageTitle = L.T("Outbox");
            OrderBy = SortType.Status;
            RefreshListCommand = new ClickCommand(ExecutePullToRefresh);
            Outbox.Changed += Outbox_Changed;
            UpdateList();
            UpdateStatus();
        }

        public ICommand RefreshListCommand
        {
            get { return _refreshListCommand; }
            set
            {
                if (Equals(_refreshListCommand, value))
                    return;
                _refreshListCommand = value;
                OnPropertyChanged("RefreshListCommand");
            }
        }

        public override void DisposeViewModel()
        {
            Outbox.Changed -= Outbox_Changed;
        }

        void Outbox_Changed(object sender, TicketAction e)
        {
            UpdateList();
            UpdateStatus();
        }

        void UpdateList()
        {
            IsBusy = false;
            // Builds a new collection on every update, wrapping each outbox action in an
            // OutboxItem, and clears the busy flag.
            Items = new ObservableCollection<OutboxItem>(Outbox.GetAllActions().Select(x => new OutboxItem(x)));
        }

        void UpdateStatus()
        {
            UpdateNoDataWithDefaultBehaviour(Outbox, L.T("No unsent tickets"), "", true);
        }

        private void ExecutePullToRefresh()
        {
            IsPullingToRefresh = true;
            Update();
        }

        void Update()
        {
            // Fire is called with true before the list is rebuilt, and the pull indicator is
            // cleared as soon as these calls return.
            Outbox.Fire(true);
            UpdateList();
            IsPullingToRefresh = false;
        }

        protected override bool IncludeItem(string searchString, OutboxItem item)
        {
            if (item == null)
                return false;

            return CalbedexUtil.ContainsWords(searchString, item.Title, item.Detail);
        }

        protected override DateTime? GetOrderByDate(OutboxItem item)
        {
            // When sorting by date, the key is the time the action was created.
            return item.Created;
        }
    }

    public class OutboxItem
    {
        public DateTime Created { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }

        /// <summary>
        /// The title and detail come from the description and placement description of the ticket
        /// in the action's data.
        /// </summary>
        public OutboxItem(TicketAction action)
        {
            Created = action.Created;
            var data = action.Data;
            Title = data.TicketMobile.Description;
            Detail = data.TicketMobile.PlacementDescription;
        }
    }
}
