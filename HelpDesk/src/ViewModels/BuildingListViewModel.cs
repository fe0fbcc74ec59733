/*
 * Lists buildings for choosing where a report is placed, searchable and sortable by name or by
 * distance from the saved device position. The constructor calls Initialize, which fills the
 * collection from the building cache. After asking for location permission, it picks nearby
 * sorting when permission is given and name sorting otherwise. The base class calls the overrides
 * below to filter on search text and to get the sort keys.
 */
using System;
using Common.Utilities;
using Common.ViewModels;
using FM.Common.Caching;
using FM.Service;

namespace HelpDesk.ViewModels
{
    public class BuildingListViewModel : ViewModelSearchable<Building>
    {
        private bool isLot;
        public bool IsLot
        {
            get { return isLot; }
            set
            {
                if (isLot == value)
                {
                    return;
                }
                isLot = value;
                OnPropertyChanged(nameof(IsLot));
            }
        }

        /// <summary>
        /// Starts as true while IsLot starts as false, matching the initial Building ViewMode.
        /// </summary>
        private bool isBuilding = true;

        public bool IsBuilding
        {
            get { return isBuilding; }
            set
            {
                if (isBuilding == value)
                {
                    return;
                }
                isBuilding = value;
                OnPropertyChanged(nameof(IsBuilding));
            }
        }

        private bool locationAllowed;
        public bool LocationAllowed
        {
            get { return locationAllowed; }
            set
            {
                if (locationAllowed == value)
                {
                    return;
                }
                locationAllowed = value;
                OnPropertyChanged(nameof(LocationAllowed));
            }
        }

        private BuildingInfo selectedBuilding;

        public BuildingInfo SelectedBuilding
        {
            get { return selectedBuilding; }
            set
            {
                if (Equals(selectedBuilding, value))
                {
                    return;
                }
                selectedBuilding = value;
                OnPropertyChanged(nameof(SelectedBuilding));
            }
        }

        private CyvaNixObjectTypeEnum viewMode = CyvaNixObjectTypeEnum.Building;
        public CyvaNixObjectTypeEnum ViewMode
        {
            get { return viewMode; }
            set
            {
                if (viewMode == value)
                {
                    return;
                }
                viewMode = value;
                OnPropertyChanged(nameof(ViewMode));
            }
        }

        public BuildingListViewModel()
        {
            PageTitle = L.T("Select placement");
            Initialize();
        }

        /// <summary>
        /// This is async void, so the constructor does not wait. The list is filled synchronously,
        /// and the sort choice follows once the permission check completes.
        /// </summary>
        public async void Initialize()
        {
            // The cache instance is locked while its buildings are read into the collection.
            lock (BuildingCache.Instance)
            {
                SetCollectionFromList(BuildingCache.Instance.GetBuildings(LocationContext.Mobile));
            }
            LocationAllowed = await LocationHelper.Instance.HasPermission(true);
            SetOrderBy(LocationAllowed ? SortType.Nearby : SortType.Name);
        }

        public void SetOrderBy(SortType value)
        {
            // Skips re-sorting when the requested order is already in use.
            if (OrderBy == value)
            {
                return;
            }
            OrderBy = value;
            UpdateSort();
        }

        /// <summary>
        /// Distance key for nearby sorting. Without an available position, every building gets 0,
        /// so the order carries no distance information.
        /// </summary>
        protected override double GetOrderByDouble(Building building)
        {
            var currentPosition = LocationHelper.SavedPosition;
            if (!currentPosition.IsAvailable)
            {
                return 0;
            }
            return building != null ? currentPosition.GetDistanceTo(building.Latitude, building.Longitude) : 0;
        }

        /// <summary>
        /// An item matches when the search words occur in its name, alternative name, address,
        /// detail, location or estate fields.
        /// </summary>
        protected override bool IncludeItem(string searchString, Building item)
        {
            return CalbedexUtil.ContainsWords(
                searchString,
                item.Name,
                item.NameAndAlternativeName,
                item.Address,
                item.Detail,
                item.LocationName,
                item.EstateName);
        }

        protected override string GetOrderByString(Building item)
        {
            return item.Name;
        }
    }
}
