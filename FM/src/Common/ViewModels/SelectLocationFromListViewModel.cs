/*
 * Shows buildings, lots, or both from the shared caches as checkable ListItem rows for choosing a
 * placement, with searching and ordering handled by the base class through the overrides at the
 * end. The constructor subscribes to the cache change events that match the requested type and
 * asks those caches to refresh. Each change event and each BIM toggle rebuilds Items from scratch.
 * When the saved position is valid, rows are ordered by distance. Dispose detaches the cache
 * handlers.
 */
using FM.Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Common.Extensions;

namespace FM.Common.ViewModels
{
    public class SelectLocationFromListViewModel : ViewModelSearchable<ListItem>
    {
        #region Fields
        private ICommand _SortCommand;
        /// <summary>
        /// Zero means nothing is preselected, so no row shows a checkmark. Any other value shows a
        /// checkmark slot on every row and fills the one whose MasterID matches.
        /// </summary>
        private int selectedMasterID;
        private bool _OnlyShowBIM = false;
        private SelectLocationType _SelectLocationType = SelectLocationType.OnlyBuilding;
        private bool _showTypeSwitch = true;
        #endregion

        #region Properties
        public LocationContext LocationContext;
        public ICommand SortCommand 
        {
            get { return _SortCommand; }
            private set
            {
                if (object.Equals(_SortCommand, value))
                    return;
                _SortCommand = value;
                OnPropertyChanged("SortCommand");
            }
        }
        
        /// <summary>
        /// The list is rebuilt before the change is announced, so listeners see the already
        /// filtered Items.
        /// </summary>
        public bool OnlyShowBIM 
        {
            get { return _OnlyShowBIM; }
            set
            {
                if (_OnlyShowBIM == value)
                    return;

                _OnlyShowBIM = value;
                UpdateList();
                OnPropertyChanged("OnlyShowBIM");
            }
        }

        /// <summary>
        /// Changing the type does not rebuild the list; UpdateList reads it the next time it runs.
        /// </summary>
        public SelectLocationType SelectLocationType 
        {
            get { return _SelectLocationType; }
            set
            {
                if (_SelectLocationType == value)
                    return;

                _SelectLocationType = value;
                OnPropertyChanged("SelectLocationType");
            }
        }

        public bool ShowTypeSwitch
        {
            get { return _showTypeSwitch; }
            set
            {
                if (value == _showTypeSwitch)
                    return;

                _showTypeSwitch = value;
                OnPropertyChanged("ShowTypeSwitch");
            }
        }
        #endregion

        #region Constructors
        public SelectLocationFromListViewModel(SelectLocationType type, LocationContext context, int selectedMasterID)
        {
            bool hasValidType = LocationHelper.IsValidLocation(LocationHelper.SavedPosition);
            // Distance ordering is used only when the saved position is valid; otherwise the
            // default order is by name.
            OrderBy = hasValidType ? SortType.ClosestDistance : SortType.Alphabetical;

            SelectLocationType = type;
            LocationContext = context;
            PageTitle = L.T("Select placement");

            // Make the cache try to update itself on every activation of this page
            switch(SelectLocationType)
            {
                // The combined type subscribes to both caches and then switches the type to
                // OnlyBuilding. As a result, UpdateList builds the building list, while changes in
                // the lot cache still trigger a rebuild.
                case SelectLocationType.BuildingLotAndGps:
                    BuildingCache.Instance.CacheChanged += BuildingCache_CacheChanged;
                    LotCache.Instance.CacheChanged += LotCache_CacheChanged;
                    BuildingCache.Instance.Poke();
                    LotCache.Instance.Poke();
                    PageTitle = L.T("Select placement");
                    SelectLocationType = SelectLocationType.OnlyBuilding;
                    break;
                case SelectLocationType.OnlyBuilding:
                    BuildingCache.Instance.CacheChanged += BuildingCache_CacheChanged;
                    BuildingCache.Instance.Poke();
                    PageTitle = L.T("Select building");
                    break;
                case SelectLocationType.LotAndGPS:
                    LotCache.Instance.CacheChanged += LotCache_CacheChanged;
                    LotCache.Instance.Poke();
                    PageTitle = L.T("Select lot");
                    break;
            }

            // This is stored before the first UpdateList, because each row copies its check state
            // when it is built.
            this.selectedMasterID = selectedMasterID;
            SortCommand = new Command(() => { });
            UpdateList();
        }
        /// <summary>
        /// The event payload is ignored; any change rebuilds the whole list.
        /// </summary>
        private void LotCache_CacheChanged(object sender, object e)
        {
            UpdateList();
        }

        private void BuildingCache_CacheChanged(object sender, object e)
        {
            UpdateList();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Items is replaced by a new collection on each call rather than edited in place. The GPS
        /// type leaves the current Items as they are.
        /// </summary>
        public void UpdateList()
        {
            switch (SelectLocationType)
            {
                case SelectLocationType.OnlyBuilding:
                    Items = new ObservableCollection<ListItem>(GetBuildingList());
                    break;
                case SelectLocationType.LotAndGPS:
                    Items = new ObservableCollection<ListItem>(GetLotList());
                    break;
                case SelectLocationType.BuildingLotAndGps:
                    // Buildings come first and lots follow. With a valid position, the stable
                    // OrderBy merges the two by distance; without one, buildings stay ahead of
                    // lots in cache order.
                    System.Collections.Generic.IEnumerable<ListItem> list = GetBuildingList();
                    list = list.Concat(GetLotList());

                    if (LocationHelper.IsValidLocation(LocationHelper.SavedPosition))
                        list = list.OrderBy(i => i.Distance);

                    Items = new ObservableCollection<ListItem>(list);

                    break;
                case SelectLocationType.GPS:
                    break;
            }
        }

        private System.Collections.Generic.List<ListItem> GetLotList()
        {
            // Lots skip the BIM filter. With selectedMasterID 42, for example, every row gets a
            // checkmark slot, and only the lot whose MasterID is 42 is checked.
            if (LocationHelper.IsValidLocation(LocationHelper.SavedPosition))
                return LotCache.Instance.GetLots(LocationContext).Select(x => new ListItem(x, selectedMasterID != 0, selectedMasterID == x.MasterID)).OrderBy(x => x.Distance).ToList();

            return LotCache.Instance.GetLots(LocationContext).Select(x => new ListItem(x, selectedMasterID != 0, selectedMasterID == x.MasterID)).ToList();

        }

        private System.Collections.Generic.List<ListItem> GetBuildingList()
        {
            // When OnlyShowBIM is false every building passes; when it is true only buildings with
            // Has3D true remain.
            if(LocationHelper.IsValidLocation(LocationHelper.SavedPosition))
                return BuildingCache.Instance.GetBuildings(LocationContext).Where(x => !OnlyShowBIM || x.Has3D == OnlyShowBIM).Select(x => new ListItem(x, selectedMasterID != 0, selectedMasterID == x.MasterID)).OrderBy(x => x.Distance).ToList();

            return BuildingCache.Instance.GetBuildings(LocationContext).Where(x => !OnlyShowBIM || x.Has3D == OnlyShowBIM).Select(x => new ListItem(x, selectedMasterID != 0, selectedMasterID == x.MasterID)).ToList();
        }

        /// <summary>
        /// Both handlers are detached whichever type was chosen. Otherwise the cache singletons
        /// keep a reference to this view model and keep calling UpdateList.
        /// </summary>
        public void Dispose()
        {
            if (BuildingCache.Instance != null)
            {
                BuildingCache.Instance.CacheChanged -= BuildingCache_CacheChanged;
            }

            if (LotCache.Instance != null)
            {
                LotCache.Instance.CacheChanged -= LotCache_CacheChanged;
            }
        }

        /// <summary>
        /// Building rows are searched across six building fields. Lot rows are matched only on Name
        /// and Detail, which for a lot holds the estate and location names.
        /// </summary>
        protected override bool IncludeItem(string searchString, ListItem item)
        {
            if (item.Building != null)
            {
                return searchString.ContainsWords(
                                                   item.Building.Name,
                                                   item.Building.NameAndAlternativeName,
                                                   item.Building.Address,
                                                   item.Building.Detail,
                                                   item.Building.LocationName,
                                                   item.Building.EstateName
                                                  );
            }

            return  searchString.ContainsWords(
                                                item.Name,
                                                item.Detail
                                              );
        }

        /// <summary>
        /// A null item yields a null name for sorting and a distance of 0.
        /// </summary>
        protected override string GetOrderByString(ListItem item)
        {
            return item?.Name;
        }
        protected override double GetOrderByDouble(ListItem item)
        {
            return item?.Distance ?? 0;
        }

        #endregion
    }
}
