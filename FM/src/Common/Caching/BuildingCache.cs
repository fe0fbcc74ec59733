/*
 * Keeps the list of buildings in memory and in a local SQLite table, and answers lookups by master
 * id, by help-desk or access context, and by distance from a position. A building list enters
 * through one of three paths: a remote call chosen by help-desk mode, rows read back from the
 * table, or UpdateBuildings. Every path ends in Initialize, which rebuilds the dictionary, both
 * filtered lists and their map entries together, so all of them describe one list. Help-desk mode
 * also changes which remote call is made and which list GetClosestBuilding searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Models;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using FM.Controls;
using FM.Service;
using Xamarin.Forms;

namespace FM.Common.Caching
{
    public class BuildingCache : ProgramCacheBase
    {
        public static BuildingCache Instance;
        /// <summary>
        /// Keyed by MasterID; when ids repeat, only the first building with that id is kept,
        /// although every copy stays in the lists.
        /// </summary>
        Dictionary<int, Building> BuildingDict = new Dictionary<int, Building>();
        List<Building> AllBuildings { get; set; } = new List<Building>();
        List<Building> HelpDeskBuildings { get; set; } = new List<Building>();
        List<Building> AccessibleBuildings { get; set; } = new List<Building>();
        List<MapEntry> AccessibleBuildingMapEntries { get; set; } = new List<MapEntry>();
        List<MapEntry> HelpDeskBuildingMapEntries { get; set; } = new List<MapEntry>();

        public int RegionId;

        public BuildingCache(ExtendedSQLiteConnection database) : base(database) {
            Database.CreateTable<BuildingEntry>();
        }

        /// <summary>
        /// Help-desk mode asks only for the buildings of RegionId, so RegionId must be set before
        /// loading; otherwise all buildings are fetched.
        /// </summary>
        protected override void LoadRemoteData() {
            if (WS.IsHelpDesk) {
                WS.S.BeginGetBuildingsForHelpDesk(RegionId, LoadRemoteFailed, OnHelpDeskBuildingsLoaded);
            } else {
                WS.S.BeginGetBuildings(LoadRemoteFailed, OnBuildingsLoaded);
            }
        }

        protected override void SaveToCache() {
            // Delete and insert share one lock, so no other locked reader sees the table half
            // rewritten.
            lock (Database) {
                Database.DeleteAll<BuildingEntry>();
                Database.InsertAll(AllBuildings.Select(x => new BuildingEntry { Data = x }), true);
            }
        }

        protected override bool LoadFromCache() {
            List<Building> buildings;
            lock (Database) {
                // Rows hold plain BuildingInfo data and are wrapped in new Building objects again
                // on load.
                buildings = Database.Table<BuildingEntry>().ToList().Select(x => new Building(x.Data)).ToList();
            }
            // Initialize runs even when the table is empty, which resets every lookup to empty;
            // the false result reports that nothing was cached.
            Initialize(buildings);
            return buildings.Any();
        }

        /// <summary>
        /// New collections are assigned instead of clearing the old ones, so a caller still holding
        /// a list from GetBuildingDictionary keeps the old contents.
        /// </summary>
        public override void Clear() {
            BuildingDict = new Dictionary<int, Building>();
            AccessibleBuildingMapEntries = new List<MapEntry>();
            HelpDeskBuildingMapEntries = new List<MapEntry>();
            AllBuildings = new List<Building>();
            HelpDeskBuildings = new List<Building>();
            AccessibleBuildings = new List<Building>();
            lock (Database) {
                Database.DeleteAll<BuildingEntry>();
            }
        }

        void Initialize(List<Building> buildings)
        {
            BuildingDict = new Dictionary<int, Building>();
            AccessibleBuildingMapEntries = new List<MapEntry>();
            HelpDeskBuildingMapEntries = new List<MapEntry>();
            AllBuildings = buildings;
            HelpDeskBuildings = buildings.Where(x => x.ShowInHelpDesk).ToList();
            AccessibleBuildings = buildings.Where(x => x.HasAccessTo).ToList();

            foreach (var building in buildings)
            {
                if (!BuildingDict.ContainsKey(building.MasterID))
                {
                    BuildingDict[building.MasterID] = building;
                }

                // Buildings with null or empty Coordinates stay in the lists but get no map entry;
                // a building that is both help-desk and accessible shares one MapEntry object in
                // both map lists.
                if (building.Coordinates != null && building.Coordinates.Any())
                {
                    var entry = ToMapBuilding(building);
                    if (building.ShowInHelpDesk) HelpDeskBuildingMapEntries.Add(entry);
                    if (building.HasAccessTo) AccessibleBuildingMapEntries.Add(entry);
                }
            }
        }

        public MapEntry ToMapBuilding(Building building)
        {
            return new MapEntry(building.Name, building.MasterID, building.Coordinates.Select(x => new Double2(x.Latitude, x.Longitude)).ToList())
            {
                ObjectType = CyvaNixObjectTypeEnum.Building,
            };
        }

        /// <summary>
        /// Searches only the list chosen by type; a building wins only if strictly closer than both
        /// the threshold and every earlier one, so ties keep the first found and null comes back
        /// when nothing is under threshold.
        /// </summary>
        public Building GetClosestBuilding(GeoPosition position, double threshold, LocationContext type)
        {
            var distance = double.MaxValue;
            Building closestBuilding = null;
            foreach (var building in GetBuildings(type))
            {
                var dist = position.GetDistanceTo(building.Latitude, building.Longitude);
                if (dist < distance && dist < threshold)
                {
                    distance = dist;
                    closestBuilding = building;
                }
            }
            return closestBuilding;
        }

        /// <summary>
        /// Adds the absolute latitude and longitude differences in degrees rather than a straight
        /// line, then scales to meters; for example 0.01 and 0.01 give 0.02 × 60 × 1.1515 ×
        /// 1.609344 × 1000 ≈ 2224.
        /// </summary>
        public double GetDistance(GeoPosition user, GeoPosition building)
        {
            var dx = Math.Abs(building.Latitude - user.Latitude);
            var dy = Math.Abs(building.Longitude - user.Longitude);
            return (dx + dy) * 60 * 1.1515 * 1.609344 * 1000;
        }

        /// <summary>
        /// A building missing from the cache is fetched remotely but is not added to BuildingDict,
        /// so every miss makes a new call; any exception from that call gives null.
        /// </summary>
        public async Task<Building> GetBuildingAsync(int masterId)
        {
            if (BuildingDict.ContainsKey(masterId))
            {
                return BuildingDict[masterId];
            }

            try {
                var re = await WS.S.GetBuildingUnrestrictedAsync(masterId);
                return new Building(re.Building);
            } catch (Exception) {
                return null;
            }
        }

        public Building GetBuilding(int masterId)
        {
            if (BuildingDict.ContainsKey(masterId))
            {
                return BuildingDict[masterId];
            }

            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later reloads only if they fetch
        /// it again.
        /// </summary>
        public Dictionary<int, Building> GetBuildingDictionary()
        {
            return BuildingDict;
        }

        /// <summary>
        /// Returns copies, so callers may change the result without touching the cache; any type
        /// other than HelpDesk gets the accessible buildings.
        /// </summary>
        public List<Building> GetBuildings(LocationContext type) {
            switch (type) {
                case LocationContext.HelpDesk:
                    return HelpDeskBuildings.ToList();
                default:
                    return AccessibleBuildings.ToList();
            }
        }

        public List<MapEntry> GetMapEntries(LocationContext type) {
            switch (type) {
                case LocationContext.HelpDesk:
                    return HelpDeskBuildingMapEntries?.ToList() ?? new List<MapEntry>();
                default:
                    return AccessibleBuildingMapEntries?.ToList() ?? new List<MapEntry>();
            }
        }

        /// <summary>
        /// Every building passed in is marked ShowInHelpDesk, so all of them land in the help-desk
        /// list and map entries; unlike the remote path, the result is saved to the table at once.
        /// </summary>
        public void UpdateBuildings(List<BuildingInfo> objBuildings)
        {
            var buildings = objBuildings.Select(x => new Building(x)).ToList();
            foreach (var building in buildings)
            {
                building.ShowInHelpDesk = true;
            }

            Initialize(buildings);
            SaveToCache();
        }

        void OnHelpDeskBuildingsLoaded(List<BuildingInfo> r) {
            var buildings = r.Select(x => new Building(x)).ToList();
            Initialize(buildings);
            FinishedUpdating(true);
        }

        /// <summary>
        /// The normal path gets a response wrapper, while the help-desk path gets the list
        /// directly; both then go through the same Initialize.
        /// </summary>
        void OnBuildingsLoaded(ResponseBuildings r) {
            var buildings = r.Buildings.Select(x => new Building(x)).ToList();
            Initialize(buildings);
            FinishedUpdating(true);
        }
    }

    class BuildingEntry : CacheEntry<BuildingInfo>
    {
    }

    public class Building : BuildingInfo
    {
        public string Distance
        {
            get
            {
                // With no available saved position the distance text is an empty string.
                var position = LocationHelper.SavedPosition;
                if (position.IsAvailable)
                {
                    return position.GetDistanceString(Latitude, Longitude);
                }
                return "";
            }
        }

        public GeoPosition Center
        {
            get
            {
                return new GeoPosition(Latitude, Longitude);
            }
        }

        public string CombinedLocationEstate {
            get {
                // For example EstateName "North" and LocationName "Hall" give "North - Hall".
                return $"{EstateName} - {LocationName}";
            }
        }

        public Building()
        {
        }

        public Building(BuildingInfo b)
        {
            ContainsRooms = b.ContainsRooms;
            Address = b.Address;
            AvailableTopicMasterIds = b.AvailableTopicMasterIds;
            Coordinates = b.Coordinates;
            Detail = b.Detail;
            EstateName = b.EstateName;
            Latitude = b.Latitude;
            LocationName = b.LocationName;
            Longitude = b.Longitude;
            MasterID = b.MasterID;
            Name = b.Name;
            // A blank or whitespace-only alternative name falls back to Name.
            NameAndAlternativeName = string.IsNullOrWhiteSpace(b.NameAndAlternativeName) ? b.Name : b.NameAndAlternativeName;
            HasAccessTo = b.HasAccessTo;
            ShowInHelpDesk = b.ShowInHelpDesk;
            Has3D = b.Has3D;
            BIM_BuildingBaseID = b.BIM_BuildingBaseID;
            RelatedRegionIDs = b.RelatedRegionIDs;
            HasAccessTo = b.HasAccessTo;
            ImageURL = b.ImageURL;
            LayerData = b.LayerData;
            RelatedSuppliersContactPersonMasterIDs = b.RelatedSuppliersContactPersonMasterIDs;
            RelatedContactPersonMasterIDs = b.RelatedContactPersonMasterIDs;
        }
    }
}
