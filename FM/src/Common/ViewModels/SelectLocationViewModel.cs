/*
 * Backs the location picker: it turns the building and lot caches into the map entries the page
 * shows, tracks the chosen building, lot and position, and relays its commands as plain events for
 * the page to handle. The constructor subscribes to both cache singletons' CacheChanged and sets
 * the busy state. Entries are first built when Initialize is called or a cache changes. Each cache
 * change recomputes IsBusy and LoadingText from the picker type and rebuilds MapEntries only when
 * the relevant caches are idle. DisposeViewModel must be called to unsubscribe from the caches.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using Common;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using Calbedex.Shared.Geometry2D;
using FM.Common.Caching;
using FM.Common.Helpers;
using FM.Common.Models;
using FM.Controls;

namespace FM.Common.ViewModels
{
    public class SelectLocationViewModel : ViewModelBase
    {

        #region Fields

        private CancellationTokenSource lastCancelSource;
        private ICommand _MyLocationClickedCommand;
        private ICommand _ListModeClickedCommand;
        private Building _selectedBuilding;
        private Double2? _selectedPosition;
        private string _loadingText;
        private bool _locationAllowed;
        private Lot _SelectedLot;

        #endregion

        #region Constructors

        /// <summary>
        /// Type, LocationContext and Settings are copied from the settings once here; later changes
        /// to the settings' Type or LocationContext are not picked up by the switch statements
        /// below.
        /// </summary>
        public SelectLocationViewModel(SelectLocationPageSettings settings)
        {
            Settings = settings;
            SelectLocationType = settings.Type;
            LocationContext = settings.LocationContext;
            // OnlyBuilding gets the building title; every other type, including GPS, is titled as
            // a placement choice.
            PageTitle = L.T(SelectLocationType == SelectLocationType.OnlyBuilding ? "Select building" : "Select placement");

            MyLocationClickedCommand = new ClickCommand(() =>
            {
                MyLocationClicked?.Invoke(this, null);
            });
            ListModeClickedCommand = new ClickCommand(() =>
            {
                ListModeClicked?.Invoke(this, null);
            });
            SelectBuildingCommand = new ClickCommand(() =>
            {
                SelectBuildingClicked?.Invoke(this, null);
            });
            SelectLocationCommand = new ClickCommand(() =>
            {
                SelectLocationClicked?.Invoke(this, null);
            });
            // The caches are static singletons, so these handlers keep this view model reachable
            // and running until DisposeViewModel removes them.
            BuildingCache.Instance.CacheChanged += OnCacheChanged;
            LotCache.Instance.CacheChanged += OnCacheChanged;
            // Only sets IsBusy and LoadingText here; MapEntries stays empty until Initialize or a
            // cache change runs MakeEntryList.
            SetIsBusy();
        }

        /// <summary>
        /// Runs the same path as a cache change, so when no needed cache is updating the entry list
        /// is built at once; otherwise a later CacheChanged builds it.
        /// </summary>
        public void Initialize()
        {
            OnCacheChanged();
        }

        public event EventHandler MyLocationClicked;
        public event EventHandler ListModeClicked;
        public event EventHandler SelectBuildingClicked;
        public event EventHandler SelectLocationClicked;

        #endregion

        #region Properties

        public ICommand SelectBuildingCommand { get; }
        public ICommand SelectLocationCommand { get; }

        public ICommand MyLocationClickedCommand
        {
            get => _MyLocationClickedCommand;
            set
            {
                if (Equals(_MyLocationClickedCommand, value))
                {
                    return;
                }

                _MyLocationClickedCommand = value;
                OnPropertyChanged(nameof(MyLocationClickedCommand));
            }
        }

        public ICommand ListModeClickedCommand
        {
            get => _ListModeClickedCommand;
            set
            {
                if (Equals(_ListModeClickedCommand, value))
                {
                    return;
                }

                _ListModeClickedCommand = value;
                OnPropertyChanged(nameof(ListModeClickedCommand));
            }
        }

        public Building SelectedBuilding
        {
            get => _selectedBuilding;
            set
            {
                if (Equals(_selectedBuilding, value))
                {
                    return;
                }
                _selectedBuilding = value;
                // HasSelectedBuilding is derived from this value, so bindings to it are refreshed
                // as well.
                OnPropertyChanged(nameof(HasSelectedBuilding));
                OnPropertyChanged(nameof(SelectedBuilding));
            }
        }

        public Double2? SelectedPosition
        {
            get => _selectedPosition;
            set
            {
                if (Equals(_selectedPosition, value))
                {
                    return;
                }
                // LocationName is computed from the position, so its binding is refreshed along
                // with the flag.
                _selectedPosition = value;
                OnPropertyChanged(nameof(SelectedPosition));
                OnPropertyChanged(nameof(HasSelectedPosition));
                OnPropertyChanged(nameof(LocationName));
                OnPropertyChanged(nameof(LocationDetail));
            }
        }

        public string LoadingText
        {
            get => _loadingText;
            set
            {
                if (string.Equals(_loadingText, value))
                {
                    return;
                }
                _loadingText = value;
                OnPropertyChanged(nameof(LoadingText));
            }
        }

        public bool LocationAllowed
        {
            get => _locationAllowed;
            set
            {
                if (_locationAllowed == value)
                {
                    return;
                }

                _locationAllowed = value;
                OnPropertyChanged(nameof(LocationAllowed));
            }
        }

        public string LocationName => FMUtilities.GetPositionString(_selectedPosition);

        /// <summary>
        /// Example: with ShowSelectedLotName on and a lot named "North", this gives the translated
        /// "Lot" prefix followed by ": North"; with the setting off, or with no lot or an empty lot
        /// name, it gives an empty string.
        /// </summary>
        public string LocationDetail => Settings.ShowSelectedLotName && !string.IsNullOrEmpty(SelectedLot?.Name) ? $"{L.T("Lot")}: {SelectedLot?.Name}" : "";

        /// <summary>
        /// With no lot chosen the button reads as a position choice; once a lot is set it reads as
        /// a lot choice.
        /// </summary>
        public string LocationSelection => SelectedLot == null ? SelectPositionText : SelectLotText;

        public bool HasSelectedBuilding => SelectedBuilding != null;
        public bool HasSelectedPosition => SelectedPosition != null;

        public Lot SelectedLot
        {
            get => _SelectedLot;
            set
            {
                if (Equals(_SelectedLot, value))
                {
                    return;
                }
                _SelectedLot = value;
                // LocationDetail and LocationSelection both read SelectedLot, so they are
                // re-announced together with it.
                OnPropertyChanged(nameof(LocationDetail));
                OnPropertyChanged(nameof(SelectedLot));
                OnPropertyChanged(nameof(LocationSelection));
            }
        }

        private List<MapEntry> _MapEntries = new List<MapEntry>();
        /// <summary>
        /// List&lt;T&gt; does not override Equals, so the guard below compares references.
        /// Assigning a new list always notifies, while reassigning the same instance does nothing.
        /// MakeEntryList always creates a new list, so every rebuild raises MapEntriesChanged.
        /// </summary>
        public List<MapEntry> MapEntries
        {
            get => _MapEntries;
            set
            {
                if (Equals(_MapEntries, value))
                {
                    return;
                }

                _MapEntries = value;
                OnPropertyChanged(nameof(MapEntries));
                // Passes the new list itself, so map subscribers can redraw without reading the
                // property back.
                MapEntriesChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<List<MapEntry>> MapEntriesChanged;

        public SelectLocationType SelectLocationType;
        public LocationContext LocationContext;
        public SelectLocationPageSettings Settings;

        /// <summary>
        /// In the HelpDesk context the texts read as reporting; the position and lot texts then
        /// share the same wording.
        /// </summary>
        public string SelectBuildingText => LocationContext != LocationContext.HelpDesk ? L.T("Select building") : L.T("Report in building");
        public string SelectPositionText => LocationContext != LocationContext.HelpDesk ? L.T("Select location") : L.T("Report on location");
        public string SelectLotText => LocationContext != LocationContext.HelpDesk ? L.T("Select lot") : L.T("Report on location");

        private bool isReadOnly;
        /// <summary>
        /// Setting it to true also sets the page title to "Placement"; setting it back to false
        /// leaves that title in place.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (isReadOnly == value)
                {
                    return;
                }
                isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
                if (value)
                {
                    PageTitle = L.T("Placement");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The optional parameters let this serve both as a CacheChanged handler and as a direct
        /// call from Initialize. The list is rebuilt only when SetIsBusy finds no relevant cache
        /// updating; a later cache change retries.
        /// </summary>
        private void OnCacheChanged(object sender = null, EventArgs e = null)
        {
            SetIsBusy();
            if (!IsBusy)
            {
                MakeEntryList();
            }
        }

        private void MakeEntryList()
        {
            var list = new List<MapEntry>();
            // BuildingLotAndGps and OnlyBuilding both take building entries; GPS matches no case,
            // so it always gets an empty list.
            switch (SelectLocationType)
            {
                case SelectLocationType.BuildingLotAndGps:
                    list.AddRange(BuildingCache.Instance.GetMapEntries(LocationContext));
                    break;
                case SelectLocationType.OnlyBuilding:
                    list.AddRange(BuildingCache.Instance.GetMapEntries(LocationContext));
                    break;
                case SelectLocationType.LotAndGPS:
                    list.AddRange(LotCache.Instance.GetMapEntries(LocationContext));
                    break;
            }
            MapEntries = list;
        }

        /// <summary>
        /// For BuildingLotAndGps with both caches updating, the building text wins. With neither
        /// updating, LoadingText keeps its previous value. OnlyBuilding and LotAndGPS set their
        /// text even when not busy.
        /// </summary>
        private void SetIsBusy()
        {
            switch (SelectLocationType)
            {
                case SelectLocationType.BuildingLotAndGps:
                    IsBusy = BuildingCache.Instance.Updating || LotCache.Instance.Updating;
                    if (BuildingCache.Instance.Updating)
                    {
                        LoadingText = L.T("Loading buildings..");
                    }
                    else if (LotCache.Instance.Updating)
                    {
                        LoadingText = L.T("Loading lots..");
                    }
                    break;
                case SelectLocationType.OnlyBuilding:
                    IsBusy = BuildingCache.Instance.Updating;
                    LoadingText = L.T("Loading buildings..");
                    break;
                case SelectLocationType.LotAndGPS:
                    IsBusy = LotCache.Instance.Updating;
                    LoadingText = L.T("Loading lots..");
                    break;
                case SelectLocationType.GPS:
                    IsBusy = false;
                    LoadingText = "";
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes the same handler that the constructor added, releasing the singletons' hold
        /// on this instance.
        /// </summary>
        public override void DisposeViewModel()
        {
            BuildingCache.Instance.CacheChanged -= OnCacheChanged;
            LotCache.Instance.CacheChanged -= OnCacheChanged;
        }

        #endregion
    }
}
