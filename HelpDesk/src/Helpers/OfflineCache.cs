/*
 * A single shared instance owns the local SQLite database and builds the topic, lot, building,
 * layer field and room report caches on it. Initialize fills them from the database, then on the
 * main thread marks the cache initialized and raises CacheInitialized. UpdateOfflineData instead
 * refreshes each cache from its source. It listens to their StatusChanged events so that
 * CacheChanged raises CacheInitialized once, after the updates settle, and then unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Caching;
using Common.Utilities;
using FM.Common.Caching;
using FM.Controls;
using FM.Rooms.Caching;
using FM.Service;
using SQLite;
using Xamarin.Forms;

namespace HelpDesk.Helpers
{
    public class OfflineCache
    {
        public static OfflineCache Instance = new OfflineCache();
        public bool HasBeenInitialized;
        public object BuildingLock = new object();

        public List<BuildingInfo> Buildings = new List<BuildingInfo>();

        private ExtendedSQLiteConnection database;
        public ObservableCollection<MapEntry> BuildingMapEntries = new ObservableCollection<MapEntry>();
        public event EventHandler CacheInitialized;
        // 1 once every update of UpdateOfflineData has started, until CacheInitialized is raised for them.
        int updatesStarted;

        /// <summary>
        /// Private so that Instance is the only object; it replaces each cache's static Instance,
        /// so they all share this one database connection.
        /// </summary>
        private OfflineCache()
        {
            database = Utilities.GetDatabase("HelpDeskDatabase.db3");

            LayerFieldCache.Instance = new LayerFieldCache(database);
            LotCache.Instance = new LotCache(database);
            TopicCache.Instance = new TopicCache(database);
            BuildingCache.Instance = new BuildingCache(database);

            RoomReportCache.Instance = new RoomReportCache(database);
        }

        public static void Initialize()
        {
            OfflineCache.Instance.LoadDataFromDB();
        }

        private void LoadDataFromDB()
        {
            try
            {
                LotCache.Instance.Poke();
                // The region comes from Settings before the building cache is poked, matching
                // UpdateOfflineData.
                BuildingCache.Instance.RegionId = FM.Database.Settings.RegionMasterId;
                BuildingCache.Instance.Poke();
                LayerFieldCache.Instance.Poke();
                TopicCache.Instance.Poke();
                RoomReportCache.Instance.Poke();
            }
            finally
            {
                // This sits in finally, so it runs even if a cache throws and CacheInitialized is
                // still raised; the exception still reaches the caller of Initialize.
                Device.BeginInvokeOnMainThread(() =>
                {
                    HasBeenInitialized = true;
                    CacheInitialized?.Invoke(this, null);
                });
            }
        }

        public void UpdateOfflineData()
        {
            // Kept at 0 while subscribing, so a StatusChanged raised during these Update calls
            // cannot finish the round early.
            updatesStarted = 0;
            TopicCache.Instance.StatusChanged += CacheChanged;
            TopicCache.Instance.Update(loadFromCache: false);

            LotCache.Instance.StatusChanged += CacheChanged;
            LotCache.Instance.Update(loadFromCache: false);

            BuildingCache.Instance.StatusChanged += CacheChanged;
            BuildingCache.Instance.RegionId = FM.Database.Settings.RegionMasterId;
            BuildingCache.Instance.Update(loadFromCache: false);

            LayerFieldCache.Instance.StatusChanged += CacheChanged;
            LayerFieldCache.Instance.Update(loadFromCache: false);

            TopicCache.Instance.StatusChanged += CacheChanged;
            TopicCache.Instance.Update(loadFromCache: false);

            RoomReportCache.Instance.StatusChanged += CacheChanged;
            RoomReportCache.Instance.Update(loadFromCache: false);

            // Once this is set, the direct call finishes at once if no cache is still updating;
            // otherwise the last cache to report does it.
            updatesStarted = 1;
            CacheChanged(this, EventArgs.Empty);
        }

        private void CacheChanged(object sender, EventArgs e)
        {
            // Returns while the topic, layer field, lot or building cache is still updating.
            if (TopicCache.Instance.Updating || LayerFieldCache.Instance.Updating || LotCache.Instance.Updating || BuildingCache.Instance.Updating)
                return;
            // Interlocked.Exchange lets exactly one caller through: it reads 1 and leaves 0, so
            // later calls read 0 and return.
            if (System.Threading.Interlocked.Exchange(ref updatesStarted, 0) == 0)
                return;

            TopicCache.Instance.StatusChanged -= CacheChanged;
            LotCache.Instance.StatusChanged -= CacheChanged;
            BuildingCache.Instance.StatusChanged -= CacheChanged;
            LayerFieldCache.Instance.StatusChanged -= CacheChanged;
            RoomReportCache.Instance.StatusChanged -= CacheChanged;

            HasBeenInitialized = true;
            CacheInitialized?.Invoke(this, null);
        }

        /// <summary>
        /// Empties every cache but leaves HasBeenInitialized as it is.
        /// </summary>
        public void Clear()
        {
            TopicCache.Instance.Clear();
            LotCache.Instance.Clear();
            BuildingCache.Instance.Clear();
            LayerFieldCache.Instance.Clear();
            RoomReportCache.Instance.Clear();
        }
    }
}
