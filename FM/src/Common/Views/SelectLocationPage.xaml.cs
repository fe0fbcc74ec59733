/*
 * Lets the user pick a building, a lot or a GPS point on a map, or from a list page, and reports
 * the choice through SelectionFinishedHandler or a cancel through SelectionCancelledHandler. The
 * constructor wires the view model's button and entry events to the page, and the map itself is
 * only built on first appearance, after a short delay. LocationHelper events then keep the map's
 * current location up to date and keep auto-selecting the nearest entry until the user taps
 * something. The settings type decides which kinds of entries can be selected, coloured and
 * auto-picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;
using Common.Models;
using Common.Controls;
using Common.Converters;
using FM.Service;
using FM.Common.Caching;
using FM.Common.ViewModels;
using FM.Controls;
using FM.Common.Models;
using Calbedex.Shared.Geometry2D;

using Position = Plugin.Geolocator.Abstractions.Position;

namespace FM.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLocationPage : ContentPage
    {
        // Use this option to override the color of clusters on the map.
        public uint ClusterColor = 0x99005588;

        public uint SelectedColor = 0x99FF0000;


        /// <summary>
        /// Set while a geolocator request from AnimateToCurrentLocation is pending, so repeated
        /// taps on the location button do not start overlapping requests; the finally block clears
        /// it.
        /// </summary>
        bool awaitingLocation;
        /// <summary>
        /// Null until DelayedInitialize runs, which is why the location handlers and auto-select
        /// check it before use.
        /// </summary>
        private BuildingMap CustomMap;
        /// <summary>
        /// Keeps the LocationHelper subscriptions single; StartLocationMonitoring and
        /// StopLocationMonitoring toggle it as a pair.
        /// </summary>
        private bool LocationMonitoringStarted;

        private SelectLocationViewModel ViewModel;

        /// <summary>
        /// Set once the map has been added to the grid; InitializeMap and AddEntriesToMap do
        /// nothing before that, and OnAppearing uses it to choose between building the map and
        /// re-showing it.
        /// </summary>
        bool HasBeenInitialized;

        // Event for adding support for a popup-window
        public EventHandler<SelectedLocation> SelectionFinishedHandler;

        public event EventHandler SelectionCancelledHandler;

        /// <summary>
        /// Only used to decide whether an iOS close button is added.
        /// </summary>
        bool IsModal;


        /// <summary>
        /// Starts true and becomes false when the constructor gets a preselected building or lot,
        /// or when the user makes a selection by hand.
        /// </summary>
        bool ShouldAutoSelectNearestLocation = true;

        /// <summary>
        /// Stops location monitoring from starting when map setup finishes after the page has
        /// already disappeared.
        /// </summary>
        bool IsPageVisible;

        /// <summary>
        /// True only while AutoSelectNearestLocation runs, so a LocationSelected that arrives in
        /// that window is not taken as a manual choice.
        /// </summary>
        bool IsAutoSelecting;

        /// <summary>
        /// A positive selectedId is looked up as a building for OnlyBuilding or as a lot for
        /// LotAndGPS and turns off auto-selection; other types ignore it. BindingContext is set
        /// before InitializeComponent so the XAML bindings resolve against the view model.
        /// </summary>
        public SelectLocationPage(
            SelectLocationPageSettings settings,
            int selectedId = 0,
            Double2? gpsPosition = null,
            bool modal = false,
            bool isReadOnly = false
        )
        {
            IsModal = modal;
            ViewModel = new SelectLocationViewModel(settings);
            ViewModel.MyLocationClicked += MyLocationClicked;
            ViewModel.ListModeClicked += ListModeClicked;
            ViewModel.SelectBuildingClicked += SelectBuildingClicked;
            ViewModel.SelectLocationClicked += SelectLocationClicked;
            ViewModel.MapEntriesChanged += MapEntriesChanged;
            ViewModel.IsReadOnly= isReadOnly;

            if (selectedId > 0)
            {
                if (settings.Type == SelectLocationType.OnlyBuilding)
                {
                    ViewModel.SelectedBuilding = BuildingCache.Instance.GetBuilding(selectedId);
                    ShouldAutoSelectNearestLocation = false;
                }
                else if (settings.Type == SelectLocationType.LotAndGPS)
                {
                    ViewModel.SelectedLot = LotCache.Instance.GetLot(selectedId);
                    ShouldAutoSelectNearestLocation = false;
                }
            }
            
            if (gpsPosition != null)
            {
                ViewModel.SelectedPosition = gpsPosition;
            }


            BindingContext = ViewModel;

            
            InitializeComponent();
            
            if(isReadOnly)
            {
                // Removes the toolbar items declared in XAML, so it must come after
                // InitializeComponent.
                this.ToolbarItems.Clear();
            }
            
            // Added after the clear above, so a read-only modal page on iOS still keeps a way to
            // close.
            if (IsModal && Device.RuntimePlatform == Device.iOS)
            {
                var btn = ToolbarExtensions.CreateCloseButton(new Command(CloseModal), true);
                btn.SetIsLeftBarButton(true);
                ToolbarItems.Add(btn);
            }
            
            
            // Runs after the page has subscribed to the view model's events; if entries arrive
            // before the map exists, AddEntriesToMap returns early and InitializeMap adds them
            // later.
            ViewModel.Initialize();
            
            NavigationPage.SetBackButtonTitle(this, "Back".T());
        }

        void LocationPermissionUpdated(object sender, bool locationAllowed)
        {
            ViewModel.LocationAllowed = locationAllowed;
            // Before the map is built only the view model keeps the value; DelayedInitialize
            // copies it into the new map.
            if (CustomMap != null)
            {
                CustomMap.LocationAllowed = locationAllowed;
            }
        }

        // Updates when Observer finds new location
        // Updates only the MapLocation point (Faster than MajorPositionChange)
        void MinorPositionChange(object sender, GeoPosition location)
        {
            if (CustomMap == null)
                return;

            CustomMap.CurrentLocation = new Double2(location.Latitude, location.Longitude);
        }

        // Updates when Observer measures significant move
        // Handles both MapLocation Point and MapMove
        void MajorPositionChange(object sender, GeoPosition location)
        {
            if (CustomMap == null)
                return;

            // Always update position immediately
            CustomMap.CurrentLocation = new Double2(location.Latitude, location.Longitude);

            // Animate to new position
            CustomMap.AnimateTo(new MapPosition(CustomMap.CurrentLocation, BuildingMap.CLOSE_ZOOM_LEVEL));

            // Keeps following the user to the nearest entry until a manual selection clears the
            // flag.
            if (ShouldAutoSelectNearestLocation == true)
            {
                AutoSelectNearestLocation(location);
            }
        }

        /// <summary>
        /// Picks the entry to select for the page type. BuildingLotAndGps always takes the nearest
        /// building, OnlyBuilding and LotAndGPS prefer an already selected building or lot, and GPS
        /// or other types select nothing. When no nearby entry is found, SelectMapEntry receives
        /// null. An invalid position returns before the flag is set.
        /// </summary>
        void AutoSelectNearestLocation(GeoPosition userGeoPos)
        {
            if (LocationHelper.IsValidLocation(userGeoPos) == false)
            {
                return;
            }


            IsAutoSelecting = true;
            switch (ViewModel.SelectLocationType)
            {
                case SelectLocationType.BuildingLotAndGps:
                    {
                        // 50 / 100.0 evaluates to 0.5 in floating point; integer division would
                        // have given 0.
                        Building closestBuilding = BuildingCache.Instance.GetClosestBuilding(
                            userGeoPos,
                            50 / 100.0,
                            ViewModel.LocationContext
                        );
                        CustomMap?.SelectMapEntry(closestBuilding?.MasterID);
                    }
                    break;
                case SelectLocationType.OnlyBuilding:
                    if (ViewModel.SelectedBuilding?.MasterID > 0)
                    {
                        CustomMap?.SelectMapEntry(ViewModel.SelectedBuilding.MasterID);
                    }
                    else
                    {
                        Building closestBuilding = BuildingCache.Instance.GetClosestBuilding(
                            userGeoPos,
                            50 / 100.0,
                            ViewModel.LocationContext
                        );
                        CustomMap?.SelectMapEntry(closestBuilding?.MasterID);
                    }
                    break;
                case SelectLocationType.LotAndGPS:
                    if (ViewModel.SelectedLot?.MasterID > 0)
                    {
                        CustomMap?.SelectMapEntry(ViewModel.SelectedLot.MasterID);
                    }
                    else
                    {
                        Lot closestLot = LotCache.Instance.GetClosestLot(
                            userGeoPos,
                            50 / 100.0,
                            ViewModel.LocationContext
                        );
                        CustomMap?.SelectMapEntry(closestLot?.MasterID);
                    }
                    break;
                default:
                    break;
            }
            IsAutoSelecting = false;
        }

        /// <summary>
        /// The first appearance schedules map creation; later appearances only re-show the Android
        /// renderer hidden in OnDisappearing. Monitoring is started in both cases.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsPageVisible = true;
            if (HasBeenInitialized != true)
            {
                DelayedInitialize();
            }
            else
            {
                SetMapVisibility(true);
            }

            StartLocationMonitoring();
        }

        /// <summary>
        /// Waits 500 ms, then builds the map on the main thread, places it behind the XAML content
        /// and calls InitializeMap. If the page disappears during the wait, the map is still built,
        /// but monitoring stays off because IsPageVisible is false.
        /// </summary>
        async void DelayedInitialize()
        {
            await Task.Delay(500);
            Device.BeginInvokeOnMainThread(() =>
            {
                CustomMap = new BuildingMap
                {
                    GetEntryColor = GetEntryColor,
                    GetSelectedEntryColor = GetSelectedEntryColor,
                    ShouldZoomToBoundsForEntry = ShouldZoomToBoundsForEntry,
                    ClusterColor = ClusterColor,
                    LocationAllowed = ViewModel.LocationAllowed,
                };

                // Only OnlyBuilding, among the listed types, hides the user's GPS dot.
                CustomMap.ShowGPSPosition =
                    ViewModel.SelectLocationType == SelectLocationType.BuildingLotAndGps
                    || ViewModel.SelectLocationType == SelectLocationType.GPS
                    || ViewModel.SelectLocationType == SelectLocationType.LotAndGPS;

                // Spanning two rows and two columns from the origin makes the map fill
                // DrawingGrid; LowerChild sends it to the back so the other children are drawn
                // over it.
                Grid.SetRowSpan(CustomMap, 2);
                Grid.SetRow(CustomMap, 0);
                Grid.SetColumnSpan(CustomMap, 2);
                Grid.SetColumn(CustomMap, 0);
                DrawingGrid.Children.Add(CustomMap);
                DrawingGrid.LowerChild(CustomMap);

                // Must be set before InitializeMap, which returns at once while it is false.
                HasBeenInitialized = true;
                InitializeMap();
            });
        }

        /// <summary>
        /// Only buildings and lots are controlled by the settings; any other object type always
        /// zooms to its bounds.
        /// </summary>
        private bool ShouldZoomToBoundsForEntry(MapEntry entry)
        {
            switch (entry.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Building:
                    return ViewModel.Settings.ZoomToBoundsForBuilding;
                case CyvaNixObjectTypeEnum.Lot:
                    return ViewModel.Settings.ZoomToBoundsForLot;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Any object type other than building or lot gets 0.
        /// </summary>
        uint GetEntryColor(MapEntry entry)
        {
            switch (entry.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Building:
                    return ViewModel.Settings.BuildingColor;
                case CyvaNixObjectTypeEnum.Lot:
                    return ViewModel.Settings.LotColor;
                default:
                    return 0;
            }
        }

        uint GetSelectedEntryColor(MapEntry entry)
        {
            switch (entry.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Building:
                    return ViewModel.Settings.SelectedBuildingColor;
                case CyvaNixObjectTypeEnum.Lot:
                    return ViewModel.Settings.SelectedLotColor;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only Android has its renderer hidden and shown; on other platforms this does nothing.
        /// </summary>
        void SetMapVisibility(bool visible)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                CustomMap?.SetRendererVisibility(visible);
            }
        }

        /// <summary>
        /// Without the guard a second call would subscribe the handlers again and every position
        /// update would be handled twice. It also refuses to start while the page is hidden.
        /// </summary>
        void StartLocationMonitoring()
        {
            if (LocationMonitoringStarted == true || !IsPageVisible)
                return;

            LocationHelper.Instance.PermissionStatusUpdated += LocationPermissionUpdated;
            LocationHelper.Instance.MajorPositionChange += MajorPositionChange;
            LocationHelper.Instance.MinorPositionChange += MinorPositionChange;
            LocationHelper.Instance.StartMonitoring();
            LocationMonitoringStarted = true;
        }

        void StopLocationMonitoring()
        {
            if (LocationMonitoringStarted == false)
                return;

            // Cleared before unsubscribing, so a second call returns at the guard.
            LocationMonitoringStarted = false;
            LocationHelper.Instance.PermissionStatusUpdated -= LocationPermissionUpdated;
            LocationHelper.Instance.MajorPositionChange -= MajorPositionChange;
            LocationHelper.Instance.MinorPositionChange -= MinorPositionChange;
            LocationHelper.Instance.StopMonitoring();
        }

        /// <summary>
        /// Monitoring and the Android renderer are turned off here, and the next OnAppearing turns
        /// them back on.
        /// </summary>
        protected override void OnDisappearing()
        {
            IsPageVisible = false;
            StopLocationMonitoring();
            SetMapVisibility(false);
            base.OnDisappearing();
        }

        /// <summary>
        /// Rebuilds the map's entries, which does nothing until the map exists, then repeats
        /// auto-selection with the saved position so the new entries can be picked.
        /// AutoSelectNearestLocation ignores an invalid position.
        /// </summary>
        void MapEntriesChanged(object sender, List<MapEntry> entries)
        {
            AddEntriesToMap();
            if (ShouldAutoSelectNearestLocation == true)
            {
                AutoSelectNearestLocation(LocationHelper.SavedPosition);
            }
        }

        //Will be triggered once
        void InitializeMap()
        {
            // InitializeMap is only called from DelayedInitialize, after the flag is set.
            if (!HasBeenInitialized)
                return;

            // Called before and after entries are added: the first call places the camera and the
            // marker, and the second lets auto-selection find entries that now exist on the map.
            ZoomOrSelectNearestLocation();

            CustomMap.LocationSelected += OnLocationSelected;
            StartLocationMonitoring();

            // Entries are only loaded here when the map is still empty and the view model is not
            // busy; otherwise MapEntriesChanged adds them.
            if (!CustomMap.Buildings.Any())
            {
                if (!ViewModel.IsBusy)
                {
                    AddEntriesToMap();
                }
            }
            ZoomOrSelectNearestLocation();
        }

        /// <summary>
        /// An explicit SelectedPosition wins. It marks that point and zooms to level 20 unless a
        /// lot is also selected. Otherwise a saved device position moves the camera at close zoom
        /// and may trigger auto-selection. With neither, the camera is left alone.
        /// </summary>
        void ZoomOrSelectNearestLocation()
        {
            if (ViewModel.SelectedPosition != null)
            {
                CustomMap.SelectedLocation = ViewModel.SelectedPosition.Value;
                if (ViewModel.SelectedLot == null)
                    CustomMap.AnimateTo(new MapPosition(ViewModel.SelectedPosition.Value, 20));
            }
            else if (LocationHelper.SavedPosition?.IsAvailable == true)
            {
                CustomMap.CurrentLocation = new Double2(
                    LocationHelper.SavedPosition.Latitude,
                    LocationHelper.SavedPosition.Longitude
                );
                CustomMap.AnimateTo(new MapPosition(CustomMap.CurrentLocation, BuildingMap.CLOSE_ZOOM_LEVEL));
                if (ShouldAutoSelectNearestLocation == true)
                {
                    AutoSelectNearestLocation(LocationHelper.SavedPosition);
                }
            }
        }

        /// <summary>
        /// Rebuilds the map from ViewModel.MapEntries while holding the cache instances, with the
        /// saved device position as the third argument. When both caches are locked, the building
        /// cache is taken first; any code locking both should use that same order so the two cannot
        /// deadlock.
        /// </summary>
        void AddEntriesToMap()
        {
            if (!HasBeenInitialized)
                return;

            switch (ViewModel.SelectLocationType)
            {
                case SelectLocationType.BuildingLotAndGps:
                    lock (BuildingCache.Instance)
                    {
                        lock (LotCache.Instance)
                        {
                            // BuildingLotAndGps passes 0 as the selected ID, and the camera
                            // position is saved around Initialize and then put back, so the view
                            // does not jump when entries refresh.
                            var cachedPosition = CustomMap.Position;
                            CustomMap.Initialize(
                                ViewModel.MapEntries,
                                0,
                                new Double2(LocationHelper.SavedPosition.Latitude, LocationHelper.SavedPosition.Longitude)
                            );
                            CustomMap.Position = cachedPosition;
                        }
                    }
                    break;
                case SelectLocationType.OnlyBuilding:
                    lock (BuildingCache.Instance)
                    {
                        CustomMap.Initialize(
                            ViewModel.MapEntries,
                            ViewModel.SelectedBuilding?.MasterID,
                            new Double2(LocationHelper.SavedPosition.Latitude, LocationHelper.SavedPosition.Longitude)
                        );
                        // In OnlyBuilding mode the map is also told to restrict selection to
                        // buildings.
                        CustomMap.RestrictSelectionToBuildings = true;
                    }
                    break;
                case SelectLocationType.LotAndGPS:
                    lock (LotCache.Instance)
                    {
                        CustomMap.Initialize(
                            ViewModel.MapEntries,
                            ViewModel.SelectedLot?.MasterID,
                            new Double2(LocationHelper.SavedPosition.Latitude, LocationHelper.SavedPosition.Longitude)
                        );
                    }
                    break;
                default:
                    break;
            }

            // Returns at once if monitoring is already running or the page is hidden.
            StartLocationMonitoring();
        }

        /// <summary>
        /// Turns a map tap into view model state. Read-only pages ignore taps, and a tap outside
        /// auto-selection stops auto-selection for good. Branches are tried in order: building with
        /// ID above 0, lot with ID 0 or more, any other allowed entry, a bare position, and finally
        /// a clear. For example, in OnlyBuilding mode a tap on a lot matches no branch and clears
        /// the selection.
        /// </summary>
        void OnLocationSelected(object sender, BuildingMapSelection e)
        {
			if (ViewModel.IsReadOnly)
				return;
			
            if (!IsAutoSelecting)
                ShouldAutoSelectNearestLocation = false;
            bool allowSelectedBuildings = false;
            bool allowSelectedLots = false;
            bool allowSelectedGPS = false;

            switch (ViewModel.SelectLocationType)
            {
                case SelectLocationType.BuildingLotAndGps:
                    allowSelectedBuildings = true;
                    allowSelectedLots = true;
                    allowSelectedGPS = true;
                    break;
                case SelectLocationType.OnlyBuilding:
                    allowSelectedBuildings = true;
                    break;
                case SelectLocationType.LotAndGPS:
                    allowSelectedLots = true;
                    allowSelectedGPS = true;
                    break;
                case SelectLocationType.GPS:
                    allowSelectedGPS = true;
                    break;
                default:
                    break;
            }

            if (e.Entry?.ID > 0 && e.Entry.ObjectType == CyvaNixObjectTypeEnum.Building && allowSelectedBuildings)
            {
                ViewModel.SelectedBuilding = BuildingCache.Instance.GetBuilding(e.Entry.ID);
                // A building selection carries no point, so the position and the map marker are
                // cleared.
                ViewModel.SelectedPosition = null;
                CustomMap.SelectedLocation = null;
            }
            else if (e.Entry?.ID > -1 && e.Entry.ObjectType == CyvaNixObjectTypeEnum.Lot && allowSelectedLots)
            {
                ViewModel.SelectedBuilding = null;
                ViewModel.SelectedLot = LotCache.Instance.GetLot(e.Entry.ID);
                ViewModel.SelectedPosition = e.MapPosition;
                CustomMap.SelectedLocation = e.MapPosition;
            }
            else if (e.Entry != null && allowSelectedGPS)
            {
                // Covers entries the earlier branches rejected, such as a building in LotAndGPS
                // mode. The lot is looked up from the entry's first coordinate, while the stored
                // position is the tap point.
                var lotFromClkPos = LotCache.Instance.GetLotFromPoint(e.Entry.Coordinates.First());
                ViewModel.SelectedBuilding = null;
                ViewModel.SelectedLot = lotFromClkPos;
                ViewModel.SelectedPosition = e.MapPosition;
                CustomMap.SelectedLocation = e.MapPosition;
            }
            else if (e.MapPosition != null && allowSelectedGPS == true)
            {
                var lotFromClkPos = LotCache.Instance.GetLotFromPoint(e.MapPosition.Value);
                ViewModel.SelectedBuilding = null;
                ViewModel.SelectedLot = lotFromClkPos;
                ViewModel.SelectedPosition = e.MapPosition;
                CustomMap.SelectedLocation = e.MapPosition;
            }
            else
            {
                ViewModel.SelectedBuilding = null;
                ViewModel.SelectedLot = null;
                ViewModel.SelectedPosition = null;
                CustomMap.SelectedLocation = null;
            }
        }

        /// <summary>
        /// Only the building is reported; the lot and position of SelectedLocation are left at
        /// their defaults.
        /// </summary>
        public async void SelectBuildingClicked(object sender, EventArgs args)
        {
            var selectedLocation = new SelectedLocation() { SelectedBuilding = ViewModel.SelectedBuilding };
            SelectionFinished(selectedLocation);
        }

        /// <summary>
        /// Requires SelectedPosition to be set, because .Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        void SelectLocationClicked(object sender, EventArgs args)
        {
            var selectedLocation = new SelectedLocation()
            {
                SelectedLot = ViewModel.SelectedLot,
                SelectedPosition = ViewModel.SelectedPosition.Value,
            };

            SelectionFinished(selectedLocation);
        }

        /// <summary>
        /// Opens the list page; its LocationSelected result goes to SelectionFromListFinished,
        /// which pops that page and reports the choice as if it had been made on the map.
        /// </summary>
        private async void ListModeClicked(object sender, EventArgs args)
        {
            var selectionPage = new SelectLocationFromListPage(
                ViewModel.SelectLocationType,
                ViewModel.LocationContext
            );
            selectionPage.LocationSelected += SelectionFromListFinished;
            await Navigation.PushAsyncFixed(selectionPage);
        }

        private void SelectionFromListFinished(object sender, SelectedLocation e)
        {
            Navigation.PopAsyncFixed();
            SelectionFinished(e);
        }

        /// <summary>
        /// When a building was chosen and UserCache exists, its master ID is stored as the last
        /// used building and saved before listeners are told. Lot or GPS choices leave the config
        /// unchanged.
        /// </summary>
        private void SelectionFinished(SelectedLocation location)
        {
            if (location.SelectedBuilding != null && UserCache.Instance != null)
            {
                UserCache.Instance.Config.LastUsedBuildingMasterID = location.SelectedBuilding.MasterID;
                UserCache.Instance.Config.Save();
            }
            SelectionFinishedHandler?.Invoke(this, location);
        }

        void MyLocationClicked(object sender, EventArgs e)
        {
            AnimateToCurrentLocation();
        }

        /// <summary>
        /// Moves the camera at once to the map's current location when a valid saved position
        /// exists, then asks the geolocator for a fresh fix with a 5000 ms timeout. The fix always
        /// updates the current location, but the camera only moves again when there was no saved
        /// position or GeoPosition.Distance between the two points exceeds 0.5. A saved position
        /// that is non-null but invalid is still used for that distance check.
        /// </summary>
        async void AnimateToCurrentLocation()
        {
            var locator = CrossGeolocator.Current;
            if (LocationHelper.SavedPosition is var position && position != null && LocationHelper.IsValidLocation(position.Latitude, position.Longitude))
            {
                CustomMap?.AnimateTo(new MapPosition(CustomMap.CurrentLocation, BuildingMap.CLOSE_ZOOM_LEVEL));
            }

            // Returns early while a request is pending or before the map exists, so no fix is
            // requested without a map to show it on.
            if (awaitingLocation == true || CustomMap == null || locator == null)
                return;

            awaitingLocation = true;

            try
            {
                Position location = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(5000));

                if (LocationHelper.IsValidLocation(location) == true)
                {
                    CustomMap.CurrentLocation = new Double2(location.Latitude, location.Longitude);
                    if (position is null || GeoPosition.Distance(location.Latitude, location.Longitude, position.Latitude, position.Longitude) > 0.5)
                    {
                        CustomMap.AnimateTo(new MapPosition(CustomMap.CurrentLocation, BuildingMap.CLOSE_ZOOM_LEVEL));
                    }
                }
            }
            catch (Exception)
            {
                // We suppress the possible timeout exception that occurs when the GPS cannot get a satelite lock within the timespan
            }
            finally
            {
                awaitingLocation = false;
            }
        }

        /// <summary>
        /// The pop is not awaited, so the cancel event is raised while the modal is still closing.
        /// </summary>
        void CloseModal()
        {
            Navigation.PopModalAsyncFixed();
            SelectionCancelledHandler?.Invoke(this, null);
        }

        /// <summary>
        /// The hardware back button raises the cancel event and then keeps the default back
        /// behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            SelectionCancelledHandler?.Invoke(this, null);
            return base.OnBackButtonPressed();
        }
    }
}
