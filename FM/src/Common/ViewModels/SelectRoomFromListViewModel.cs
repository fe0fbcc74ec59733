/*
 * Drives a room picker for one building, backed by the shared RoomReportCache. The constructor
 * wires the commands, subscribes to the cache's change, status and failure events, points the
 * cache at the building and starts a first load. Each cache or status change rebuilds Items from
 * Cache.CurrentRooms, puts an "All rooms" row first, refreshes the busy and no-data state and
 * scrolls once to the selected room. The selection is kept only as a master ID and resolved
 * through the cache on every read. DisposeViewModel or Dispose must be called to detach the
 * handlers from the shared cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using FM.Common.Caching;
using FM.Rooms.Caching;
using FM.Service;
using Xamarin.Forms;
using CalbedexUtil = Common.Utilities.CalbedexUtil;
using L = Common.Utilities.L;

namespace FM.Common.ViewModels
{
    public class SelectRoomFromListViewModel : ViewModelSearchable<RoomItem>
    {
        public event EventHandler<int> ScrollToRow;
        public event EventHandler<RoomMobile> RoomSelected;
        public event EventHandler AllRoomsSelected;
        public event EventHandler FloorContainsNoDrawings;

        public ICommand SelectFloorCommand
        {
            get { return _SelectFloorCommand; }
            private set
            {
                if (Equals(_SelectFloorCommand, value)) return;
                _SelectFloorCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SelectRoomCommand
        {
            get { return _SelectRoomCommand; }
            private set
            {
                if (Equals(_SelectRoomCommand, value)) return;
                _SelectRoomCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SelectAllRoomsCommand
        {
            get { return _SelectAllRoomsCommand; }
            private set
            {
                if (Equals(_SelectAllRoomsCommand, value)) return;
                _SelectAllRoomsCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RetryCommand
        {
            get { return _RetryCommand; }
            private set
            {
                if (Equals(_RetryCommand, value)) return;
                _RetryCommand = value;
                OnPropertyChanged();
            }
        }
        
        public Building SelectedBuilding
        {
            get { return _SelectedBuilding; }
            set
            {
                if (Equals(_SelectedBuilding, value)) return;
                _SelectedBuilding = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cache is a shared singleton, so the handlers attached in the constructor stay on it
        /// until DisposeViewModel or Dispose removes them.
        /// </summary>
        private RoomReportCache Cache => RoomReportCache.Instance;

        /// <summary>
        /// A change re-raises every property derived from the ID, so bound views re-read the room
        /// through the cache.
        /// </summary>
        public int? SelectedRoomMasterID
        {
            get => selectedRoomMaster;
            set
            {
                if (value == SelectedRoomMasterID) return;
                selectedRoomMaster = value;
                OnPropertyChanged();
                UpdateUI();
                OnPropertyChanged(nameof(SelectedRoom));
                OnPropertyChanged(nameof(SelectedRoomName));
                OnPropertyChanged(nameof(SelectedRoomDetail));
                OnPropertyChanged(nameof(HasSelectedRoom));
            }
        }

        /// <summary>
        /// A null selection is looked up as master ID 0.
        /// </summary>
        private RoomMobile SelectedRoom =>
            Cache.GetRoom(SelectedRoomMasterID ?? 0);

        /// <summary>
        /// Lifted int? comparison makes null compare as false, so null, 0 and negative IDs all mean
        /// no room is selected.
        /// </summary>
        public bool HasSelectedRoom => SelectedRoomMasterID > 0;

        /// <summary>
        /// Falls back to the localized "Unnamed room" when the cache returns no room or a room with
        /// an empty name.
        /// </summary>
        public string SelectedRoomName =>
            !String.IsNullOrEmpty(SelectedRoom?.Name)
                ? SelectedRoom?.Name
                : L.T("Unnamed room");

        public string SelectedRoomDetail => SelectedRoom?.CategoryText;

        public SelectRoomFromListViewModel(Building building)
        {
            RefreshCommand = new Command(() =>
            {
                Update();
            });

            PullToRefreshCommand = new Command(PullToRefresh);
            SelectRoomCommand = new Command(() =>
            {
                // The room is looked up for the current SelectedRoomMasterID when the command
                // runs, not when it is created.
                RoomSelected?.Invoke(this, SelectedRoom);
            });
            // AllRoomsSelected carries null event args.
            SelectAllRoomsCommand = new Command(() => { AllRoomsSelected?.Invoke(this, null); });
            RetryCommand = new Command(RetryHandler);


            OrderBy = SortType.Alphanumerically;

            SelectedBuilding = building;
            // Handlers are attached before the update below is started, so changes it reports
            // reach CacheChanged; StatusChanged goes to the same handler, so status changes also
            // rebuild the list.
            Cache.CacheChanged += CacheChanged;
            Cache.StatusChanged += CacheChanged;
            Cache.Failed += CacheFailed;

            Cache.UpdatePlacement(building.MasterID, 0);
            // The first load passes loadFromCache true, whereas refresh, pull-to-refresh and retry
            // go through Update with its default of false.
            Cache.Update(true, true);

            SelectedRoomMasterID = selectedRoomMaster;

            PageTitle = L.T("Select room");
        }

        private void PullToRefresh()
        {
            IsPullingToRefresh = true;
            Update();
        }

        /// <summary>
        /// Detaches from the shared cache so it stops raising events into this view model.
        /// </summary>
        public override void DisposeViewModel()
        {
            Cache.CacheChanged -= CacheChanged;
            Cache.Failed -= CacheFailed;
            Cache.StatusChanged -= CacheChanged;
        }

        /// <summary>
        /// Rebuilds the whole list on each event, checking a row only when its MasterID equals the
        /// selected ID.
        /// </summary>
        private void CacheChanged(object sender, object e)
        {
            var roomItems = new ObservableCollection<RoomItem>(Cache.CurrentRooms.Select(
                x => RoomItem.From(x, SelectedRoomMasterID == x.MasterID)));

            // The "All rooms" row is added only when the cache has at least one room, so an empty
            // building yields an empty list; it is checked when no room is selected, i.e. the ID
            // is null or at most 0.
            if (roomItems.Any())
            {
                roomItems.Insert(0, new RoomItem
                {
                    BuildingMasterId = SelectedBuilding.MasterID,
                    Checked = (SelectedRoomMasterID ?? 0) <= 0,
                    Name = L.T("All rooms")
                });
            }

            Items = roomItems;

            UpdateBusy();

            // HasScrolledToRow is never reset, so later cache changes do not pull the list back to
            // the selected row; the auto-scroll happens at most once.
            if (SelectedRoomMasterID > 0 && !HasScrolledToRow)
            {
                // The cast requires SearchedItems to be an ObservableCollection<RoomItem> here,
                // otherwise it throws InvalidCastException.
                var roomsWithAll = (ObservableCollection<RoomItem>) SearchedItems;
                for (var i = 0; i < roomsWithAll.Count; i++)
                {
                    if (roomsWithAll[i].MasterID == SelectedRoomMasterID)
                    {
                        HasScrolledToRow = true;
                        ScrollToRow?.Invoke(this, i);
                        break;
                    }
                }
            }

            UpdateUI();
        }

        private void CacheFailed(object sender, EventArgs eventArgs)
        {
            UpdateBusy();
        }

        /// <summary>
        /// Returns at once while the cache is already updating, so repeated refreshes do not start
        /// overlapping updates; otherwise the update runs on a thread-pool task, and UpdateBusy
        /// runs straight away without waiting for it.
        /// </summary>
        public void Update(bool loadFromCache = false)
        {
            if (Cache.Updating)
                return;
                
            Task.Run(() =>
            {
                try
                {
                    Cache.Update(loadFromCache, true);
                    // NoData is true only when CurrentRooms is non-null and empty; a null
                    // collection gives null == false, which leaves NoData false.
                    NoData = Cache.CurrentRooms?.Any() == false;
                }
                catch
                {
                    // Exceptions from the update are swallowed here, so the OnlyOnFaulted
                    // continuation reports only errors that escape this block, such as one thrown
                    // by UpdateBusy itself.
                    UpdateBusy();
                }
            }).ContinueWith(CalbedexUtil.ReportError, TaskContinuationOptions.OnlyOnFaulted);

            UpdateBusy();
        }

        private void UpdateBusy()
        {
            // Passes the localized "No rooms" text as the empty-state message.
            UpdateNoData(Cache, true, L.T("No rooms"), "");
        }

        private void RetryHandler()
        {
            Update();
        }

        /// <summary>
        /// Only name, category and floor text are searched; room number and area text are not.
        /// </summary>
        protected override bool IncludeItem(string searchString, RoomItem item)
        {
            return CalbedexUtil.ContainsWords(
                searchString,
                item.Name,
                item.CategoryText,
                item.FloorText);
        }

        /// <summary>
        /// Rows with MasterID 0 sort by an empty key, the lowest string value, instead of their
        /// name; a null item also yields an empty key, since its null MasterID does not equal 0.
        /// </summary>
        protected override string GetOrderByString(RoomItem item)
        {
            if (item?.MasterID == 0)
                return "";

            return item?.Name ?? "";
        }

        private int? selectedRoomMaster;
        private ICommand _SelectFloorCommand;
        private ICommand _SelectRoomCommand;
        private ICommand _SelectAllRoomsCommand;
        private ICommand _RetryCommand;
        private Caching.Building _SelectedBuilding;
        private bool HasScrolledToRow;

        private void UpdateUI()
        {
            OnPropertyChanged(nameof(HasSelectedRoom));
            OnPropertyChanged(nameof(SelectedRoomName));
            OnPropertyChanged(nameof(SelectedRoomDetail));
        }

        /// <summary>
        /// Removes the same handlers as DisposeViewModel; removing a handler that is no longer
        /// attached does nothing, so calling both is allowed.
        /// </summary>
        public void Dispose()
        {
            if (Cache != null)
            {
                Cache.CacheChanged -= CacheChanged;
                Cache.Failed -= CacheFailed;
                Cache.StatusChanged -= CacheChanged;
            }
        }
    }
}
