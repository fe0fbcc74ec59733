/*
 * A searchable, sortable list of lots to pick a placement from for the help desk. On construction,
 * it fills the list from the lot cache and then asks for location permission. It sorts by distance
 * if permission is granted and alphabetically otherwise. The base class calls the three overrides
 * to filter items by search words and to read each item's sort key.
 */
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using FM;
using FM.Common.Caching;
using LotMobile = FM.Service.LotMobile;

namespace HelpDesk.ViewModels
{
    public class LotListViewModel : ViewModelSearchable<LotMobile>
    {
        private bool _isLot = true;
        private bool _isBuilding;
        private bool _locationAllowed;
        private LotMobile _selectedLotMobile;

        public bool IsLot
        {
            get { return _isLot; }
            set
            {
                if (_isLot == value)
                    return;
                _isLot = value;
                OnPropertyChanged();
            }
        }

        public bool IsBuilding
        {
            get { return _isBuilding; }
            set
            {
                if (_isBuilding == value)
                    return;
                _isBuilding = value;
                OnPropertyChanged();
            }
        }

        public bool LocationAllowed
        {
            get { return _locationAllowed; }
            set
            {
                if (_locationAllowed == value)
                    return;
                _locationAllowed = value;
                OnPropertyChanged();
            }
        }

        public LotMobile SelectedLotMobile
        {
            get { return _selectedLotMobile; }
            set
            {
                if (Equals(_selectedLotMobile, value))
                    return;
                _selectedLotMobile = value;
                OnPropertyChanged();
            }
        }

        public LotListViewModel()
        {
            PageTitle = L.T("Select placement");
            Initialize();
        }

        /// <summary>
        /// The constructor cannot wait on this async void method. The list is filled at once, but
        /// the sort order is set only after the permission check completes.
        /// </summary>
        public async void Initialize()
        {
            // The lots are read while holding the lock on the BuildingCache instance.
            lock (BuildingCache.Instance)
            {
                SetCollectionFromList(LotCache.Instance.GetLots(LocationContext.HelpDesk));
            }

            var canLocate = await LocationHelper.Instance.HasPermission(true);
            LocationAllowed = canLocate;
            SetOrderBy(LocationAllowed ? SortType.Distance : SortType.Alphabetical);
        }

        public void SetOrderBy(SortType value)
        {
            // Returning early when the order is unchanged avoids running UpdateSort again.
            if (OrderBy == value)
                return;
            OrderBy = value;
            UpdateSort();
        }

        /// <summary>
        /// This is the distance sort key. It is 0 when there is no saved position or the lot is
        /// null, so those items sort as if they were at zero distance.
        /// </summary>
        protected override double GetOrderByDouble(LotMobile lot)
        {
            var location = LocationHelper.SavedPosition;

            if (!location.IsAvailable)
                return 0;

            return lot != null ? location.GetDistanceTo(lot.Latitude, lot.Longitude) : 0;
        }

        protected override bool IncludeItem(string searchString, LotMobile item)
        {
            if (searchString == null && item == null)
                return false;

            // The search words are matched across the lot's name, location name and estate name.
            return CalbedexUtil.ContainsWords(searchString, item.Name, item.LocationName, item.EstateName);
        }

        protected override string GetOrderByString(LotMobile item)
        {
            // The lot name is the key for alphabetical sorting.
            return item.Name;
        }
    }
}
