/*
 * Caches the lots from the web service and keeps three views of them: the full list, a lookup by
 * MasterID, and map polygons for the lots that have coordinates. Every source of lots, whether a
 * remote load, the SQLite rows or Clear, goes through Initialize, which rebuilds all three at
 * once. Lots are stored as their LotMobile data and wrapped in a Lot again when read back.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Models;
using Calbedex.Shared.Geometry2D;
using FM.Controls;
using FM.Service;

namespace FM.Common.Caching
{
    public class LotCache : ProgramCacheBase
    {
        public static LotCache Instance;
        Dictionary<int, Lot> LotDict = new Dictionary<int, Lot>();
        List<Lot> AllLots { get; set; } = new List<Lot>();
        List<MapEntry> LotMapEntries { get; set; } = new List<MapEntry>();

        public LotCache(ExtendedSQLiteConnection database) : base(database) {
            Database.CreateTable<LotEntry>();
        }

        protected override void LoadRemoteData() {
            WS.S.BeginGetLots(LoadRemoteFailed, OnLotsLoaded);
        }

        protected override void SaveToCache() {
            lock (Database) {
                Database.DeleteAll<LotEntry>();
                Database.InsertAll(AllLots.Select(x => new LotEntry { Data = x }), true);
            }
        }

        protected override bool LoadFromCache() {
            List<Lot> lots;
            lock (Database) {
                lots = Database.Table<LotEntry>().ToList().Select(x => new Lot(x.Data)).ToList();
            }
            Initialize(lots);
            return lots.Any();
        }

        public override void Clear() {
            Initialize(new List<Lot>());
            lock (Database) {
                Database.DeleteAll<LotEntry>();
            }
        }

        /// <summary>
        /// Duplicate MasterIDs keep every lot in AllLots, but the dictionary keeps only the last
        /// one. A lot with null or no coordinates can still be found by ID but gets no map entry.
        /// </summary>
        void Initialize(List<Lot> lots)
        {
            LotDict = new Dictionary<int, Lot>();
            LotMapEntries = new List<MapEntry>();
            AllLots = lots;
            foreach (var lot in lots)
            {
                LotDict[lot.MasterID] = lot;
                if (lot.Coordinates != null && lot.Coordinates.Any())
                {
                    LotMapEntries.Add(new MapEntry(lot.Name, lot.MasterID, GetPolygon(lot)) { ObjectType = CyvaNixObjectTypeEnum.Lot });
                }
            }
        }

        List<Double2> GetPolygon(Lot lot)
        {
            // Points are (latitude, longitude), the same order GetLotFromPoint expects for its
            // point.
            return lot.Coordinates.Select(x => new Double2(x.Latitude, x.Longitude)).ToList();
        }

        public Lot GetLot(int masterId)
        {
            return LotDict.ContainsKey(masterId) ? LotDict[masterId] : null;
        }

        /// <summary>
        /// Returns a new list of every lot, so callers can change it without touching the cache.
        /// </summary>
        public List<Lot> GetLots(LocationContext type)
        {
            return AllLots.ToList();
        }

        public List<MapEntry> GetMapEntries(LocationContext type)
        {
            return LotMapEntries.ToList();
        }

        /// <summary>The lot whose polygon holds the point (latitude, longitude), or null.</summary>
        public Lot GetLotFromPoint(Double2 point)
        {
            // A lot needs at least three coordinates to form a polygon. The polygon is rebuilt for
            // each lot tried, and the first lot in list order that holds the point wins.
            return AllLots.FirstOrDefault(x => x.Coordinates != null && x.Coordinates.Count > 2 && Tools2D.PointPolygonIntersection(point, GetPolygon(x)));
        }

        public Lot GetClosestLot(GeoPosition position, double threshold, LocationContext type)
        {
            var distance = double.MaxValue;
            Lot closestLot = null;
            foreach (var lot in GetLots(type))
            {
                var dist = position.GetDistanceTo(lot.Latitude, lot.Longitude);
                // Keeps the nearest lot strictly under the threshold: with threshold 100 and
                // distances 150, 80 and 40, the last lot wins. A tie keeps the earlier lot, and
                // when no lot is under the threshold the result is null.
                if (dist < distance && dist < threshold)
                {
                    distance = dist;
                    closestLot = lot;
                }
            }
            return closestLot;
        }

        void OnLotsLoaded(List<LotMobile> r) {
            // The lookups are rebuilt before FinishedUpdating is called.
            Initialize(r.Select(x => new Lot(x)).ToList());
            FinishedUpdating(true);
        }
    }

    class LotEntry : CacheEntry<LotMobile>
    {
    }

    public class Lot : LotMobile
    {
        public Lot()
        {
        }

        public Lot(LotMobile l)
        {
            MasterID = l.MasterID;
            Name = l.Name;
            // A blank combined name falls back to the plain name.
            NameAndAlternativeName = string.IsNullOrWhiteSpace(l.NameAndAlternativeName) ? l.Name : l.NameAndAlternativeName;
            EstateName = l.EstateName;
            LocationName = l.LocationName;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Coordinates = l.Coordinates;
        }
    }
}
