/*
 * Shows building outlines as colored polygons on a tile map, groups them into count-labelled
 * clusters at lower zoom levels, and turns taps into building, cluster or point selections that
 * are raised through PositionSelected and LocationSelected. Initialize must run first: it drops
 * entries without coordinates, builds one polygon per entry, computes clusters for zoom 15 and
 * below, and positions the view. Only then does it set Initialized, and before that Redraw does
 * nothing. RefreshBuildings later compares the polygons against a new entry list and rebuilds
 * every cluster level. Each Redraw hides every overlay, then reshows either the cluster signs for
 * the current whole zoom level or the building polygons and text signs, plus the location markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.BitmapFont;
using Common.Controls;
using Common.Overlay;
using Calbedex.Shared.Geometry2D;
using FM.Common.Caching;
using FM.Service;
using MR.Gestures;
using TileEngine.TileProvider;
using Xamarin.Forms;

namespace FM.Controls
{
    public class BuildingMap : TileMapView
    {
        /// <summary>
        /// Finds the polygon of an entry by its object type and ID together, so entries of
        /// different types that share an ID get separate polygons; SelectBuilding and
        /// RefreshBuildings look polygons up here.
        /// </summary>
        private Dictionary<Tuple<CyvaNixObjectTypeEnum, int>, PolygonOverlayElement> BuildingToPolygon = new Dictionary<Tuple<CyvaNixObjectTypeEnum, int>, PolygonOverlayElement>();
        /// <summary>
        /// Reverse lookup from a polygon to its entry, used to restore a polygon's normal color
        /// from GetEntryColor when another selection replaces it.
        /// </summary>
        private Dictionary<PolygonOverlayElement, MapEntry> PolygonToEntry = new Dictionary<PolygonOverlayElement, MapEntry>();

        /// <summary>
        /// Entries with at least one coordinate; the list is replaced, not edited, by Initialize
        /// and RefreshBuildings, and it is also the lock object while polygons are added or shown.
        /// </summary>
        public List<MapEntry> Buildings = new List<MapEntry>();
        /// <summary>
        /// Whole zoom level at the last zoom-triggered Redraw; starts at -1 so the first real zoom
        /// level always differs.
        /// </summary>
        private int previousZoomLevel = -1;

        private List<PolygonOverlayElement> buildingPolygons = new List<PolygonOverlayElement>();

        /// <summary>
        /// Background color passed to every cluster count sign in AddClusterPolygons, so it must be
        /// set before clusters are computed.
        /// </summary>
        public uint ClusterColor;

        public EventHandler TileProviderUpdated;

        /// <summary>
        /// Clusters per whole zoom level, from 15 downward; each level is built by merging the
        /// clusters of the level above.
        /// </summary>
        private Dictionary<int, List<MapCluster>> ClusterDict = new Dictionary<int, List<MapCluster>>();
        /// <summary>
        /// One sign overlay per clustering zoom level, holding a count label at each cluster's
        /// center.
        /// </summary>
        private Dictionary<int, TextSignOverlayElement> ClusterSignOverlayDict = new Dictionary<int, TextSignOverlayElement>();

        /// <summary>
        /// Text signs supplied through SetTextSigns; Redraw shows them only when the map is not
        /// clustered.
        /// </summary>
        private TextSignOverlayElement signs;
        /// <summary>
        /// Invoked without a null check whenever a polygon is created or deselected, so it must be
        /// assigned before Initialize receives any buildings.
        /// </summary>
        public Func<MapEntry, uint> GetEntryColor;
        public Func<MapEntry, uint> GetSelectedEntryColor;
        /// <summary>
        /// Invoked for every non-null selection to decide whether the view animates to the entry's
        /// bounds.
        /// </summary>
        public Func<MapEntry, bool> ShouldZoomToBoundsForEntry;

        /// <summary>
        /// Maps a tapped cluster count sign back to its cluster so MapClicked can zoom to that
        /// cluster's contents.
        /// </summary>
        private Dictionary<TextSignOverlayElement.Sign, MapCluster> SignToClusterDict =
            new Dictionary<TextSignOverlayElement.Sign, MapCluster>();

        /// <summary>
        /// Below this whole zoom level, clusters are shown; at or above it, individual building
        /// polygons are shown.
        /// </summary>
        private const int CLUSTERING_ZOOM_LEVEL = 16;
        /// <summary>
        /// Zoom used when Initialize or RefreshBuildings preselects an entry, and the reference
        /// level for GetScalingFactor, where the factor is exactly 1/1000.
        /// </summary>
        public const double CLOSE_ZOOM_LEVEL = 17;
        /// <summary>
        /// Used both in the cluster merge threshold and as a multiplier inside GetDistance.
        /// </summary>
        private const double COLLAPSING_DISTANCE_CONSTANT = 60;

        private const string CURRENT_LOCATION_BITMAP = "Common.Resources.LocationTexture.png";
        private const string SELECTED_LOCATION_BITMAP = "Common.Resources.SpotTexture.png";

        private bool Initialized;

        private MapEntry SelectedEntry;

        private PolygonOverlayElement SelectedBuildingPolygon;

        private List<int> AllowedMapEntryIds = new List<int>();

        private BitmapOverlayElement CurrentLocationOverlay;
        private BitmapOverlayElement SelectedLocationOverlay;

        /// <summary>
        /// View saved just before a building is selected, so a later deselect can animate back to
        /// it; any gesture other than a tap clears it.
        /// </summary>
        private MapPosition MapPositionPriorToSelect;

        /// <summary>
        /// Both flags start true so the first Redraw that shows a marker also places its bitmap;
        /// afterwards the bitmap is rebuilt only when the matching location changes.
        /// </summary>
        private bool LocationChanged = true;
        private bool SelectedLocationChanged = true;

        private global::Common.DependencyServices.Texture CurrentLocationBitmapTexture;

        private global::Common.DependencyServices.Texture SelectedLocationBitmapTexture;

        private bool _isReadOnly;

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly == value) return;
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        private bool _isClustered;

        public bool IsClustered
        {
            get { return _isClustered; }
            set
            {
                if (_isClustered == value) return;
                _isClustered = value;
                OnPropertyChanged(nameof(IsClustered));
            }
        }

        public bool RestrictSelectionToBuildings;

        private bool locationAllowed;

        public bool LocationAllowed
        {
            get { return locationAllowed; }
            set
            {
                if (locationAllowed == value) return;
                locationAllowed = value;

                OnPropertyChanged(nameof(LocationAllowed));
                Redraw();
            }
        }

        private Double2 _currentLocation;

        /// <summary>
        /// Ignores a value equal to the current one and any value IsValidLocation rejects; an
        /// accepted value marks the marker for rebuilding and redraws.
        /// </summary>
        public Double2 CurrentLocation
        {
            get { return _currentLocation; }
            set
            {
                if (Equals(_currentLocation, value))
                    return;

                if (!IsValidLocation(value))
                    return;

                _currentLocation = value;

                OnPropertyChanged(nameof(CurrentLocation));
                LocationChanged = true;
                Redraw();
            }
        }

        private bool _showGPSPosition;

        public bool ShowGPSPosition
        {
            get { return _showGPSPosition; }
            set
            {
                if (_showGPSPosition == value)
                    return;

                _showGPSPosition = value;

                OnPropertyChanged(nameof(ShowGPSPosition));
                Redraw();
            }
        }

        private Double2? _selectedLocation;

        /// <summary>
        /// Null clears the selected point; a non-null value near the origin is ignored like in
        /// CurrentLocation.
        /// </summary>
        public Double2? SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                if (Equals(_selectedLocation, value))
                    return;

                if (value.HasValue && !IsValidLocation(value.Value))
                    return;

                _selectedLocation = value;

                OnPropertyChanged(nameof(SelectedLocation));
                SelectedLocationChanged = true;
                Redraw();
            }
        }

        public event EventHandler<MapEntry> PositionSelected;

        public event EventHandler<BuildingMapSelection> LocationSelected;

        /// <summary>
        /// Rejects points where both coordinates lie within 0.1 of zero, so (0.05, 0.05) is invalid
        /// while (0.05, 12) is valid; callers treat an invalid point as no location at all.
        /// </summary>
        public bool IsValidLocation(Double2 location)
        {
            return Math.Abs(location.X) > 0.1f || Math.Abs(location.Y) > 0.1f;
        }

        private double _distanceToNearestBuilding;

        /// <summary>
        /// Only stored and announced through OnPropertyChanged.
        /// </summary>
        public double DistanceToNearestBuilding
        {
            get { return _distanceToNearestBuilding; }
            set
            {
                if (_distanceToNearestBuilding == value) return;
                _distanceToNearestBuilding = value;
                OnPropertyChanged(nameof(DistanceToNearestBuilding));
            }
        }

        /// <summary>
        /// Whole zoom level, rounded down: a zoom of 15.7 gives 15, which is clustered, and 16.0
        /// gives 16, which is not.
        /// </summary>
        private int NearestZoomLevel
        {
            get { return (int)Math.Floor(ZoomLevel); }
        }

        /// <summary>
        /// Creates the location marker overlays and their textures up front, so Redraw can always
        /// use them; map changes are forwarded to MapChangedCalled.
        /// </summary>
        public BuildingMap()
        {
            TileProvider = OpenStreetMapTileProviderLatLong.Create(OpenStreetMapTileProviderLatLong.Type.Map);
            tileRender.MapChanged += MapChangedCalled;

            CurrentLocationOverlay = new BitmapOverlayElement(TileProvider, renderer);
            AddOverlayElement(CurrentLocationOverlay);

            SelectedLocationOverlay = new BitmapOverlayElement(TileProvider, renderer);
            AddOverlayElement(SelectedLocationOverlay);

            CurrentLocationBitmapTexture = renderer.CreateTexture(BitmapFontLoader.GetEmbeddedResource(CURRENT_LOCATION_BITMAP), CURRENT_LOCATION_BITMAP);
            SelectedLocationBitmapTexture = renderer.CreateTexture(BitmapFontLoader.GetEmbeddedResource(SELECTED_LOCATION_BITMAP), SELECTED_LOCATION_BITMAP);
        }

        /// <summary>
        /// Redraws only when the zoom crosses a whole level, for example from 15.9 to 16.1, because
        /// clustering and cluster signs change per whole level; pans within one level are skipped.
        /// </summary>
        private void MapChangedCalled(object sender, EventArgs eventArgs)
        {
            if (!Initialized)
                return;

            if (NearestZoomLevel == previousZoomLevel)
                return;

            Redraw();
            previousZoomLevel = (int)Math.Floor(ZoomLevel);
        }


        /// <summary>
        /// Clusters are computed before the view is positioned because GetStartZoomLevel reads
        /// ClusterDict. Initialized is set late, so the Redraw calls triggered by CurrentLocation
        /// and the selection are skipped until the final Redraw.
        /// </summary>
        public void Initialize(IEnumerable<MapEntry> buildings, int? selectedBuildingId, Double2 userGeoPos)
        {
            TileProviderUpdated?.Invoke(this, null);
            Buildings = buildings != null ? buildings.Where(x => x.Coordinates != null && x.Coordinates.Count > 0).ToList() : new List<MapEntry>();

            DrawBuildings();
            ComputeClusters();

            if (IsValidLocation(userGeoPos))
            {
                CurrentLocation = userGeoPos;
            }

            // With a selected building, the view centers on it at CLOSE_ZOOM_LEVEL, and that level
            // also caps the zoom SelectBuilding animates to.
            var selectedEntry = Buildings.FirstOrDefault(x => x.ID == selectedBuildingId);
            if (selectedEntry != null)
            {
                Center = selectedEntry.Bounds.Center;
                ZoomLevel = CLOSE_ZOOM_LEVEL;

                SelectBuilding(selectedEntry, true, ZoomLevel);
            }
            else
            {
                // With no usable user position, the view falls back to a fixed latitude and
                // longitude span; otherwise it centers on the user at the level GetStartZoomLevel
                // derives.
                if (!IsValidLocation(userGeoPos))
                {
                    var wholeDenmarkPos = new Double2(56.1727765, 10.349121); // Fallback view over Denmark
                    Position = new MapPosition(wholeDenmarkPos, MapPosition.ZoomFromLatLongSpan(52.559323,
                        59.78623, 4.789551, 15.908691));
                }
                else
                {
                    Position = new MapPosition(userGeoPos, GetStartZoomLevel());
                }
            }


            Initialized = true;


            Tapped += MapClicked;
            OtherThanTappedDetected += OnOtherThanTappedDetected;

            Redraw();
        }

        /// <summary>
        /// Any gesture other than a tap means the user moved the view on purpose, so deselecting
        /// later should not jump back.
        /// </summary>
        private void OnOtherThanTappedDetected(object sender, EventArgs eventArgs)
        {
            // Don't snap back to previous position
            MapPositionPriorToSelect = null;
        }

        /// <summary>
        /// Stores the ids, then redraws through UpdateClusters.
        /// </summary>
        public void UpdateVisibleBuildings(List<int> ids)
        {
            AllowedMapEntryIds = ids;
            UpdateClusters();
        }

        private void UpdateClusters()
        {
            Redraw();
        }

        /// <summary>
        /// Scans from level 15 down and returns one level above the highest level that holds
        /// exactly one cluster. If level 15 has several clusters and level 12 is the first with
        /// one, it returns 13; with no such level, for example with no buildings, it returns 0.
        /// </summary>
        private double GetStartZoomLevel()
        {
            for (var i = 15; i > 0; i--)
            {
                if (ClusterDict.ContainsKey(i) && ClusterDict[i].Count == 1)
                    return i + 1;
            }

            return 0;
        }

        /// <summary>
        /// Visibility is rebuilt from scratch each time: ResetAllOverlays hides everything,
        /// including markers and every cluster level, and the branches below reshow only what fits
        /// the current zoom and settings.
        /// </summary>
        private void Redraw()
        {
            if (!Initialized)
                return;

            IsClustered = NearestZoomLevel < CLUSTERING_ZOOM_LEVEL;
            ResetAllOverlays();

            if (IsClustered)
            {
                // May return the signs of a higher level when the current level has none, or null,
                // in which case nothing cluster-related is shown.
                var clusterPolygons = GetClusterPolygonsForZoomLevel(NearestZoomLevel);
                if (clusterPolygons != null)
                    clusterPolygons.Visible = true;
            }
            else
            {
                // Taken on the same object that DrawBuildings and RefreshBuildings lock while they
                // fill buildingPolygons.
                lock (Buildings)
                {
                    foreach (var p in buildingPolygons)
                        p.Visible = true;
                }

                if (signs != null)
                    signs.Visible = true;
            }

            if (LocationAllowed)
            {
                CurrentLocationOverlay.Visible = true;
                if (LocationChanged)
                {
                    CurrentLocationOverlay.ClearBitmaps();
                    CurrentLocationOverlay.AddBitmap(CurrentLocation, CurrentLocationBitmapTexture, new Double2(28, 28), 0);
                    LocationChanged = false;
                }
            }

            // The selected-point marker needs both a selection and ShowGPSPosition; otherwise it
            // is hidden explicitly.
            if (SelectedLocation != null && ShowGPSPosition)
            {
                SelectedLocationOverlay.Visible = true; 

                if (SelectedLocationChanged)
                {
                    SelectedLocationOverlay.ClearBitmaps();
                    SelectedLocationOverlay.AddBitmap(SelectedLocation.Value, SelectedLocationBitmapTexture, new Double2(20, 20), 0);
                    SelectedLocationChanged = false;
                }
            }
            else
            {
                SelectedLocationOverlay.Visible = false;
            }

            RequestRefresh();
        }

        /// <summary>
        /// Walks upward from the requested level to the first level with signs, stopping at
        /// CLUSTERING_ZOOM_LEVEL with null. With levels 15 down to 11 computed, a request for 8
        /// checks 9 and 10 and returns the signs of 11.
        /// </summary>
        private TextSignOverlayElement GetClusterPolygonsForZoomLevel(int zoomLevel)
        {
            while (true)
            {
                if (zoomLevel == CLUSTERING_ZOOM_LEVEL)
                    return null;
                if (ClusterSignOverlayDict.ContainsKey(zoomLevel))
                    return ClusterSignOverlayDict[zoomLevel];
                zoomLevel++;
            }
        }

        /// <summary>
        /// Locks the renderer's overlay list so it does not change while every element is hidden.
        /// </summary>
        private void ResetAllOverlays()
        {
            lock (tileRender.OverlayElements)
            {
                foreach (var e in tileRender.OverlayElements)
                    e.Visible = false;
            }
        }

        /// <summary>
        /// Unlike Initialize, existing polygons are kept and only missing ones are added, so a kept
        /// entry keeps the color and outline its polygon was built with. With a null userGeoPos and
        /// no selection, the view is left where it is.
        /// </summary>
        public void RefreshBuildings(List<MapEntry> buildings, int? selectedBuildingId, Double2? userGeoPos)
        {
            Buildings = buildings != null ? buildings.Where(x => x.Coordinates != null && x.Coordinates.Count > 0).ToList() : new List<MapEntry>();

            // A polygon is removed when no new entry has the same object type and ID.
            var removedPolygons = BuildingToPolygon.Where(kv => !Buildings.Any(b => b.ObjectType == kv.Key.Item1 && b.ID == kv.Key.Item2)).ToList();
            foreach (var kv in removedPolygons)
            {
                tileRender.RemoveOverlayElement(kv.Value);
                buildingPolygons.Remove(kv.Value);
                BuildingToPolygon.Remove(kv.Key);
                PolygonToEntry.Remove(kv.Value);
            }

            if (Buildings.Any())
            {
                lock (Buildings)
                {
                    foreach (var entry in Buildings)
                    {

                        var key = Tuple.Create(entry.ObjectType, entry.ID);
                        if (BuildingToPolygon.ContainsKey(key))
                            continue;

                        var selected = SelectedEntry != null && SelectedEntry.ID == entry.ID;

                        var polygon = new PolygonOverlayElement(tileRender.TileProvider, entry.Coordinates, true)
                        {
                            ScaleWithZoom = true,
                            Color = selected ? GetSelectedEntryColor(entry) : GetEntryColor(entry)
                        };
                        tileRender.AddOverlayElement(polygon);
                        buildingPolygons.Add(polygon);
                        BuildingToPolygon[Tuple.Create(entry.ObjectType, entry.ID)] = polygon;
                        PolygonToEntry[polygon] = entry;
                    }
                }
            }

            // Cluster signs are not reused: every level's overlay and every lookup is dropped and
            // rebuilt from the new Buildings.
            foreach (var clusterSigns in ClusterSignOverlayDict.Values)
                tileRender.RemoveOverlayElement(clusterSigns);
            ClusterSignOverlayDict.Clear();
            ClusterDict.Clear();
            SignToClusterDict.Clear();
            ComputeClusters();
            Redraw();

            if (userGeoPos != null && IsValidLocation(userGeoPos.Value))
                CurrentLocation = userGeoPos.Value;

            var selectedEntry = Buildings.FirstOrDefault(x => x.ID == selectedBuildingId);
            if (selectedEntry != null)
            {
                Center = selectedEntry.Bounds.Center;
                ZoomLevel = CLOSE_ZOOM_LEVEL;

                SelectBuilding(selectedEntry, true, ZoomLevel);
            }
            else
            {
                if (userGeoPos != null)
                {
                    if (!IsValidLocation(userGeoPos.Value))
                    {
                        var wholeDenmarkPos = new Double2(56.1727765, 10.349121); // Fallback view over Denmark
                        Position = new MapPosition(wholeDenmarkPos, MapPosition.ZoomFromLatLongSpan(52.559323,
                            59.78623, 4.789551, 15.908691));
                    }
                    else
                    {
                        Position = new MapPosition(userGeoPos.Value, GetStartZoomLevel());
                    }
                }
            }
        }

        /// <summary>
        /// Adds a polygon for every entry without checking for existing ones, so it relies on
        /// running once, from Initialize, before any polygons exist.
        /// </summary>
        private void DrawBuildings()
        {
            if (Buildings.Any())
            {
                lock (Buildings)
                {
                    foreach (var entry in Buildings)
                    {
                        var selected = SelectedEntry != null && SelectedEntry.ID == entry.ID;
                        var polygon = new PolygonOverlayElement(tileRender.TileProvider, entry.Coordinates, true)
                        {
                            ScaleWithZoom = true,
                            Color = selected ? GetSelectedEntryColor(entry) : GetEntryColor(entry)
                        };
                        tileRender.AddOverlayElement(polygon);
                        buildingPolygons.Add(polygon);
                        BuildingToPolygon[Tuple.Create(entry.ObjectType, entry.ID)] = polygon;
                        PolygonToEntry[polygon] = entry;
                    }
                }
            }
        }

        /// <summary>
        /// Level 15 groups buildings greedily in list order: each building joins the nearest
        /// existing cluster within the merge threshold or starts a new one. Each lower level then
        /// merges the clusters of the level above with a threshold twice as large.
        /// </summary>
        private void ComputeClusters()
        {
            // Zoom level is 0 - 19 at its highest detail
            var zoomLevel = 15;

            var newClusters = new List<MapCluster>();

            foreach (var entry in Buildings)
            {
                var closestCluster = GetClosestCluster(newClusters, entry.Bounds.Center, zoomLevel);

                if (closestCluster != null)
                    closestCluster.AddMapEntry(entry);
                else
                {
                    newClusters.Add(new MapCluster(entry, CLUSTERING_ZOOM_LEVEL));
                }
            }

            ClusterDict[zoomLevel] = newClusters;
            AddClusterPolygons(zoomLevel);

            // Merge clusters
            zoomLevel--;
            // The loop keeps lowering zoomLevel, with no lower bound, until a level has one
            // cluster or none; with no buildings it stops after level 14.
            var currentBuildingCount = int.MaxValue;
            while (currentBuildingCount > 1)
            {
                MakeClustersForZoomLevel(zoomLevel);
                currentBuildingCount = ClusterDict[zoomLevel].Count;
                zoomLevel--;
            }
        }

        /// <summary>
        /// Reads the clusters of zoomLevel + 1, so the level above must already exist in
        /// ClusterDict.
        /// </summary>
        private void MakeClustersForZoomLevel(int zoomLevel)
        {
            var newClusters = new List<MapCluster>();

            foreach (var cluster in ClusterDict[zoomLevel + 1])
            {
                var closestCluster = GetClosestCluster(newClusters, cluster.Bounds.Center, zoomLevel);

                if (closestCluster != null)
                    closestCluster.AddChildCluster(cluster);
                else
                {
                    newClusters.Add(new MapCluster(cluster, CLUSTERING_ZOOM_LEVEL));
                }
            }

            ClusterDict[zoomLevel] = newClusters;
            AddClusterPolygons(zoomLevel);
        }

        /// <summary>
        /// Adds the sign overlay to the renderer right away; it stays hidden until Redraw picks
        /// this level.
        /// </summary>
        private void AddClusterPolygons(int zoomLevel)
        {
            var signs = new TextSignOverlayElement(TileProvider, font)
            {
                DrawingMode = TextDrawingMode.Center,
                TextColor = 0xFFFFFFFF
            };
            ClusterSignOverlayDict[zoomLevel] = signs;
            tileRender.AddOverlayElement(signs);

            foreach (var clusterValue in ClusterDict[zoomLevel])
            {
                var sign = signs.AddSign(clusterValue.BuildingCount.ToString(),
                    clusterValue.Bounds.Center, ClusterColor);
                SignToClusterDict[sign] = clusterValue;
            }
        }

        /// <summary>
        /// Doubles for each level below CLOSE_ZOOM_LEVEL: level 17 gives 0.001, 15 gives 0.004 and
        /// 14 gives 0.008.
        /// </summary>
        private double GetScalingFactor(double zoomLevel)
        {
            var delta = (CLOSE_ZOOM_LEVEL - zoomLevel);
            return Math.Pow(2, delta) / 1000;
        }

        /// <summary>
        /// Returns the cluster whose center is strictly closest to the point and strictly inside
        /// the threshold, or null when the list is empty or no center is close enough. Ties keep
        /// the earlier cluster.
        /// </summary>
        private MapCluster GetClosestCluster(List<MapCluster> newClusters, Double2 point, double zoomLevel)
        {
            MapCluster closestCluster = null;
            var minDistance = double.MaxValue;

            // Clusters are merged if they intersect
            var intersectionRadiusThreshold = COLLAPSING_DISTANCE_CONSTANT *
                                              GetScalingFactor(zoomLevel);

            foreach (var c in newClusters)
            {
                var dist = GetDistance(c.Bounds.Center, point);
                if (!(dist < intersectionRadiusThreshold)) continue;
                if (!(dist < minDistance)) continue;
                closestCluster = c;
                minDistance = dist;
            }

            return closestCluster;

        }

        /// <summary>
        /// Taps do nothing in read-only mode. While clustered, a tap on a count sign zooms to that
        /// cluster's contents and stops there. Otherwise a tapped building is selected; a tap on
        /// empty map selects a point, or, with RestrictSelectionToBuildings, clears the selection.
        /// </summary>
        public void MapClicked(object sender, TapEventArgs e)
        {
            if (IsReadOnly)
                return;

            var pos = PixelToMapSpace(e.Center);

            if (IsClustered)
            {
                var clusterPolygons = GetClusterPolygonsForZoomLevel(NearestZoomLevel);
                if (clusterPolygons != null && clusterPolygons.ContainsPoint(pos, TileRenderPixelScale(), this))
                {
                    var sign = clusterPolygons.GetSignAtPosition(pos, TileRenderPixelScale());
                    if (sign != null)
                    {
                        if (SignToClusterDict.ContainsKey(sign))
                        {
                            AnimateTo(SignToClusterDict[sign].GetContainedBounds());
                            return;
                        }
                    }
                }
            }

            var selectedEntry = GetSelectedBuilding(pos);

            if (selectedEntry != null)
            {
                // double.MaxValue leaves the entry's own bounds zoom uncapped.
                SelectBuilding(selectedEntry, true, double.MaxValue, pos);
            }
            else
            {
                if (!RestrictSelectionToBuildings)
                {
                    SelectGPSLocation(pos);
                }
                else
                {
                    SelectBuilding(null);
                }
            }
        }

        /// <summary>
        /// Restores the previous polygon's normal color, then describes the point as the lot found
        /// at it, typed Lot, or as an entry named GPS with ID -1. Both events get the new entry,
        /// and the view pans only while clustered, keeping the current zoom.
        /// </summary>
        public void SelectGPSLocation(Double2 mapSpacePoint)
        {
            if (SelectedBuildingPolygon != null)
            {
                if (PolygonToEntry.ContainsKey(SelectedBuildingPolygon))
                {
                    var entry = PolygonToEntry[SelectedBuildingPolygon];
                    SelectedBuildingPolygon.Color = GetEntryColor(entry);
                }
            }

            MapEntry newEntry = null;
            var lot = LotCache.Instance.GetLotFromPoint(mapSpacePoint);
            if (lot != null)
            {
                newEntry = new MapEntry(lot.NameAndAlternativeName, lot.MasterID, new List<Double2>() { mapSpacePoint });
                newEntry.ObjectType = CyvaNixObjectTypeEnum.Lot;
            }
            else
            {
                newEntry = new MapEntry("GPS", -1, new List<Double2>() { mapSpacePoint });
            }

            PositionSelected?.Invoke(this, newEntry);
            LocationSelected?.Invoke(this, new BuildingMapSelection()
            {
                Entry = newEntry,
                MapPosition = mapSpacePoint
            });

            if (SelectedEntry != null)
                SelectedEntry = null;


            RequestRefresh();

            if (IsClustered)
            {
                AnimateTo(new MapPosition(newEntry.Bounds.Center, ZoomLevel), false);
            }
        }

        /// <summary>
        /// Saves the current view before selecting so a later deselect can return to it.
        /// Highlighting needs a polygon under the entry's type and ID, so an entry without one is
        /// still reported but not recolored. PositionSelected is raised even for null, and
        /// LocationSelected carries the tapped point only when one was given.
        /// </summary>
        private void SelectBuilding(MapEntry mapEntry, bool animateToPreviousPosition = true, double maxZoomLevel = double.MaxValue, Double2? mapSpacePoint = null)
        {
            if (SelectedBuildingPolygon != null)
            {
                if (PolygonToEntry.ContainsKey(SelectedBuildingPolygon))
                {
                    var entry = PolygonToEntry[SelectedBuildingPolygon];
                    SelectedBuildingPolygon.Color = GetEntryColor(entry);
                }
            }

            SelectedEntry = mapEntry;

            if (mapEntry != null)
            {
                MapPositionPriorToSelect = new MapPosition(Center, ZoomLevel);

                if (ShouldZoomToBoundsForEntry(mapEntry))
                {
                    // Uses the smaller of the cap and the entry's bounds zoom; from Initialize
                    // this keeps the view at or below CLOSE_ZOOM_LEVEL.
                    var zoomLevel = Math.Min(maxZoomLevel, mapEntry.Bounds.ZoomLevel);
                    AnimateTo(new MapPosition(mapEntry.Bounds.Center, zoomLevel), false);
                }

                // Look up polygon from Building
                var key = Tuple.Create(mapEntry.ObjectType, mapEntry.ID);

                if (BuildingToPolygon.ContainsKey(key))
                {
                    SelectedBuildingPolygon = BuildingToPolygon[key];
                    if (SelectedBuildingPolygon != null)
                    {
                        SelectedBuildingPolygon.Color = GetSelectedEntryColor(mapEntry);
                    }
                }
            }
            else // Unselect
            {
                if (SelectedBuildingPolygon != null)
                {
                    if (PolygonToEntry.ContainsKey(SelectedBuildingPolygon))
                    {
                        var entry = PolygonToEntry[SelectedBuildingPolygon];
                        SelectedBuildingPolygon.Color = GetEntryColor(entry);
                    }
                }

                // Snaps back only when a view was saved and no other gesture cleared it since.
                if (animateToPreviousPosition && MapPositionPriorToSelect != null)
                    AnimateTo(MapPositionPriorToSelect, false);
            }
            PositionSelected?.Invoke(this, mapEntry);

            if (mapSpacePoint != null)
            {
                LocationSelected?.Invoke(this, new BuildingMapSelection()
                {
                    Entry = mapEntry,
                    MapPosition = mapSpacePoint.Value
                });
            }
            else
            {
                LocationSelected?.Invoke(this, new BuildingMapSelection()
                {
                    Entry = mapEntry,
                    MapPosition = null
                });
            }
            RequestRefresh();
        }

        /// <summary>
        /// An id that matches no building selects null, which deselects and may animate back.
        /// </summary>
        public void SelectMapEntry(int? id)
        {
            var selected = Buildings.FirstOrDefault(x => x.ID == id);
            SelectBuilding(selected);
        }

        /// <summary>
        /// Returns the building containing the point; when several overlap, it returns the one with
        /// the smallest area, and null when none contains the point. The query is lazy, so Count,
        /// First and the loop each test every building again.
        /// </summary>
        private MapEntry GetSelectedBuilding(Double2 pos)
        {
            var intersections = Buildings.Where(x => Tools2D.PointPolygonIntersection(pos, x.Coordinates));

            if (intersections.Count() == 1)
                return intersections.First();

            // Several buildings intercept -> Select smallest
            double smallestArea = double.MaxValue;
            MapEntry smallestEntry = null;
            foreach (var intersection in intersections)
            {
                // Math.Abs compares areas by size even when Area2D returns a negative value.
                var area = Math.Abs(Tools2D.Area2D(intersection.Coordinates));
                if (area < smallestArea)
                {
                    smallestArea = area;
                    smallestEntry = intersection;
                }
            }

            return smallestEntry;
        }

        public void ClusterClicked(MapCluster cluster)
        {
        }

        /// <summary>
        /// Treats X as latitude and Y as longitude and computes the central angle with the
        /// spherical law of cosines, clamping the cosine to [-1, 1] so rounding cannot make Acos
        /// return NaN. The angle in degrees is multiplied by 60 × 1.1515 × 1.609344, about 111.19
        /// per degree. Two points 0.002° of latitude apart give about 0.222, below the level-15
        /// threshold of 0.24.
        /// </summary>
        private double GetDistance(Double2 point1, Double2 point2)
        {
            var lat1d = point1.X;
            var lon1d = point1.Y;
            var lat2d = point2.X;
            var lon2d = point2.Y;
            var lon1 = lon1d;
            var lat1 = lat1d;
            var lon2 = lon2d;
            var lat2 = lat2d;
            var theta = lon1 - lon2;
            var angleInRadians = Math.Acos(Math.Max(-1.0, Math.Min(1.0, Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta)))));
            var distance = Rad2Deg(angleInRadians) * COLLAPSING_DISTANCE_CONSTANT * 1.1515 * 1.609344; // 1.609344 -> km
            return distance;
        }

        private static double Deg2Rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double Rad2Deg(double rad)
        {
            return rad / Math.PI * 180;
        }

        public Double2 MapToCanvasSpace(Double2 p)
        {
            return tileRender.MapToCanvasSpace(p);
        }

        /// <summary>
        /// Replaces all text signs on each call: the old overlay is removed, and a new bubble-style
        /// overlay with all items is built and added under the rendererView lock. It does nothing
        /// while the renderer or tile provider is missing.
        /// </summary>
        public void SetTextSigns(List<(string text, Double2 pos, uint color)> items)
        {
            if (tileRender == null || rendererView == null)
                return;

            lock (rendererView)
            {
                if (TileProvider == null)
                    return;

                if (signs != null)
                {
                    tileRender.RemoveOverlayElement(signs);
                    signs = null;
                }

                if (signs == null)
                {
                    signs = new TextSignOverlayElement(TileProvider, font)
                    {
                        DrawingMode = TextDrawingMode.SignBubble
                    };
                }

                foreach (var item in items)
                {
                    signs.AddSign(item.text, item.pos, item.color);
                }

                tileRender.AddOverlayElement(signs);
                RequestRefresh();
            }
        }
    }
}
