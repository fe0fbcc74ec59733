/*
 * Keeps the estate list in memory and in a local SQLite table, and answers lookups by master id or
 * for the full list. A remote load, a read of the table and Clear each replace the dictionary and
 * the list together. In help-desk mode no remote request is made at all.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Models;
using FM.Controls;
using FM.Service;
using Xamarin.Forms;

namespace FM.Common.Caching
{
    public class EstateCache : ProgramCacheBase
    {
        public static EstateCache Instance;
        Dictionary<int, MobileEstate> EstateDict = new Dictionary<int, MobileEstate>();
        List<MobileEstate> AllEstates { get; set; } = new List<MobileEstate>();

        public int RegionId;

        public EstateCache(ExtendedSQLiteConnection database) : base(database) {
            Database.CreateTable<EstateEntry>();
        }

        protected override void LoadRemoteData() {
            // In help-desk mode this returns without a request or any callback, so
            // FinishedUpdating is not reached from here.
            if (!WS.IsHelpDesk) {
                WS.S.BeginGetEstates(LoadRemoteFailed, OnEstatesLoaded);
            }
        }

        protected override void SaveToCache() {
            lock (Database) {
                Database.DeleteAll<EstateEntry>();
                Database.InsertAll(AllEstates.Select(x => new EstateEntry { Data = x}), true);
            }
        }

        protected override bool LoadFromCache() {
            List<MobileEstate> Estates;
            lock (Database) {
                Estates = Database.Table<EstateEntry>().ToList().Select(x => x.Data).ToList();
            }
            // Initialize runs even on an empty table, resetting the lookups; the false result
            // reports that nothing was cached.
            Initialize(Estates);
            return Estates.Any();
        }

        public override void Clear() {
            EstateDict = new Dictionary<int, MobileEstate>();
            AllEstates = new List<MobileEstate>();
            lock (Database) {
                Database.DeleteAll<EstateEntry>();
            }
        }

        void Initialize(List<MobileEstate> Estates)
        {
            EstateDict = new Dictionary<int, MobileEstate>();
            AllEstates = Estates;

            foreach (var estate in Estates)
            {
                // When ids repeat, the first estate with that id is the one the dictionary
                // returns.
                if (!EstateDict.ContainsKey(estate.MasterID))
                {
                    EstateDict[estate.MasterID] = estate;
                }
            }
        }
        
        public MobileEstate GetEstate(int masterId)
        {
            if (EstateDict.ContainsKey(masterId))
            {
                return EstateDict[masterId];
            }

            return null;
        }

        /// <summary>
        /// Returns the live dictionary, while GetEstates returns a copy of the list.
        /// </summary>
        public Dictionary<int, MobileEstate> GetEstateDictionary()
        {
            return EstateDict;
        }

        public List<MobileEstate> GetEstates() {
            return AllEstates.ToList();
        }

        void OnEstatesLoaded(List<MobileEstate> r) {
            Initialize(r);
            FinishedUpdating(true);
        }
    }

    class EstateEntry : CacheEntry<MobileEstate> { }
}
