/*
 * Keeps remote data in a local SQLite database and refreshes it on a timer or on demand.
 * Subclasses supply LoadRemoteData, SaveToCache and LoadFromCache. Poke loads local data once,
 * then starts Update when the data is expired or still missing. Update checks connectivity, runs
 * the remote load, saves the result, raises CacheChanged and StatusChanged, and stores LastUpdated
 * in a shared key-value table. Rows in that table are scoped by the concrete type name, so several
 * caches can share one table without overwriting each other.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Utilities;
using static CalbedexID.ClientLib.RPC.BaseClient;
using SQLite;
using Xamarin.Forms;

namespace Common.Caching
{
    public abstract partial class AsyncProgramCacheBase : ICache
    {
        /// <summary>
        /// Every database access in this class goes through Database.Execute with a lambda.
        /// </summary>
        protected ExtendedSQLiteConnection Database;

        /// <summary>
        /// When true, Poke rethrows ArgumentMissingException after reporting it; otherwise a failed
        /// local load is swallowed.
        /// </summary>
        private bool ThrowOnArgumentMissingException;

        #region Public Stuff

        /// <summary>
        /// Event triggered when cache is changed so it reflects in anyone caring about this
        /// </summary>
        public event EventHandler CacheChanged;

        /// <summary>
        /// Event triggered when the update status changes, passing whether the last update failed
        /// </summary>
        public event EventHandler<bool> StatusChanged;

        /// <summary>
        /// Set by each successful Update and restored from the key-value table in Poke; null counts
        /// as expired.
        /// </summary>
        public DateTime? LastUpdated { get; protected set; }

        /// <summary>
        /// Name of cache, useful for debugging
        /// </summary>
        private string CacheName { get { return GetType().Name; } }

        /// <summary>
        /// True if cached data is overdue for refresh
        /// </summary>
        private bool Expired
        {
            get
            {
                if (ExpirationTime == null)
                    return false;
                if (LastUpdated == null)
                    return true;
                // For example, with the default 30 minutes and a last update 45 minutes ago, the
                // difference exceeds the limit and the cache is expired; at 20 minutes it is not.
                var timeSinceLastUpdate = DateTime.Now - LastUpdated;
                return timeSinceLastUpdate > ExpirationTime;
            }
        }

        /// <summary>
        /// Gets or sets the expiration time for cache.
        /// When set cache will be refreshed when a cache is accessed but it has expired since last time. Also call Poke() with a timer
        /// </summary>
        /// <value>The expiration time.</value>
        protected TimeSpan? ExpirationTime { get; set; } = TimeSpan.FromMinutes(30);
        #endregion

        /// <summary>
        /// Any exception thrown here is caught by Update and marks the update as failed.
        /// </summary>
        protected abstract Task LoadRemoteData();

        /// <summary>
        /// Creates the shared key-value table before SaveValue or LoadValue can be used.
        /// </summary>
        protected AsyncProgramCacheBase(ExtendedSQLiteConnection database)
        {
            Database = database;
            CreateTableLocked<KeyValueEntry>();
        }
        protected int CreateTableLocked<T>()
        {
            return Database.Execute(db => (int)db.CreateTable<T>(CreateFlags.None));
        }

        public virtual void Clear() { }

        #region Caching

        protected abstract void SaveToCache();

        /// <summary>
        /// Should return true only when data was actually loaded, because only then does Poke mark
        /// the data loaded and raise CacheChanged.
        /// </summary>
        protected abstract Task<bool> LoadFromCache();

        public bool DataLoaded { get; private set; }

        #region Key-Values

        /// <summary>
        /// One row per cache and key, where Cache holds the concrete type name.
        /// </summary>
        private class KeyValueEntry : CacheEntry<object>
        {
            public string Cache { get; set; }
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Gives CacheEntry a class with a parameterless constructor to deserialize into, whatever
        /// T is.
        /// </summary>
        private class Boxed<T>
        {
            public T Value { get; set; }
        }


        #endregion

        #endregion

        #region Updating

        /// <summary>
        /// Forces new remote request
        /// </summary>
        /// <param name="loadFromCache">Load cache first and then do an update if possible. Default is false.</param>
        /// <param name="stopIfUpdating">Stop early if an update is already currently running.</param>
        /// <param name="saveToCache">If new data from the server should be save in the cache</param>
        public async Task Update(bool loadFromCache = false, bool stopIfUpdating = true, bool saveToCache = true)
        {
            // Loads local data first without starting a nested update, so listeners see cached
            // data while the remote request runs.
            if(loadFromCache)
            {
                await Poke(false); //cache before trying to update
            }

            // With stopIfUpdating false, a second update can run alongside one already in
            // progress.
            if(stopIfUpdating && Updating)
            {
                return;
            }

            // When offline, only the updating flag and a status event change; UpdateFailed,
            // DataLoaded and LastUpdated keep their values.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                Updating = false;
                DispatchStatusChanged();
                return;
            }
            // Set before the await, so a later call with stopIfUpdating returns early while this
            // one runs.
            Updating = true;
            DispatchStatusChanged();
            try
            {
                await LoadRemoteData();
            } catch(Exception e)
            {
                    // Filter out obvious device network errors
                if (!(e is NetworkException) && e.Message != "Error getting response stream (ReadDone1): ReceiveFailure")
                {
                    CalbedexUtil.ReportError(e);
                }
                // A failure leaves DataLoaded and LastUpdated unchanged, so the next Poke tries
                // again if the data is still expired or missing.
                Updating = false;
                UpdateFailed = true;
                DispatchStatusChanged();
                return;
            }
            Updating = false;
            UpdateFailed = false;

            // Skipping the save still marks the data loaded and refreshes LastUpdated.
            if (saveToCache)
            {
                SaveToCache();
            }

            DataLoaded = true;
            LastUpdated = DateTime.Now;
            DispatchCacheChanged();
            DispatchStatusChanged();

            // Persisted so that a later Poke, even after a restart, can restore the timestamp and
            // judge expiry.
            SaveValue("LastUpdated", LastUpdated);
        }

        /// <summary>
        /// Call from a timer or before setting up UI
        /// Loads data from cache - if not fetching new data
        /// </summary>
        public async Task Poke(bool canUpdate = true, bool forceCacheLoad = false)
        {
            //First from cache
            if (!DataLoaded || forceCacheLoad)
            {
                // Local loading runs only until something has been loaded, unless forceCacheLoad
                // asks for a reload.
                LoadingLocalData = true;
                DispatchStatusChanged();

                var changed = false;
                try
                {
                    changed = await LoadFromCache();
                    // The timestamp is restored even when LoadFromCache reports no change; a
                    // missing entry gives null, which counts as expired.
                    LastUpdated = LoadValue<DateTime?>("LastUpdated");
                } catch (Calbedex.Shared.Xml.Serializer.ArgumentMissingException e)
                {
                    CalbedexUtil.ReportError(e);
                    if (ThrowOnArgumentMissingException)
                    {
                        LoadingLocalData = false;
                        DispatchStatusChanged();
                        throw;
                    }
                } catch (Exception)
                {
                    LoadingLocalData = false;
                    DispatchStatusChanged();
                    throw;
                }

                if (changed)
                {
                    DataLoaded = true;
                    DispatchCacheChanged();
                }
            }

            //Then from server
            if (canUpdate)
                if (Expired || !DataLoaded)
                    Update(false, true, true);

            // Cleared as soon as the remote update has started rather than when it ends, because
            // Update is not awaited.
            LoadingLocalData = false;
            DispatchStatusChanged();
        }

        protected void DispatchCacheChanged()
        {
            CacheChanged?.Invoke(this, null);
        }
        protected void DispatchStatusChanged()
        {
            // Listeners receive UpdateFailed, which stays true from a failed update until the next
            // successful one.
            StatusChanged?.Invoke(this, UpdateFailed);
        }

        public virtual void Reset()
        {
            // After this, the next Poke reloads local data and, with LastUpdated null, treats the
            // cache as expired; UpdateFailed and stored values are kept.
            DataLoaded = false;
            LastUpdated = null;
            Updating = false;
        }

        #endregion

        /// <summary>
        /// Saves a value for a given key
        /// </summary>
        public void SaveValue<T>(string key, T value)
        {
            // Deletes any earlier row for this cache and key before inserting, so each pair has at
            // most one row; serialization and database errors are reported and dropped.
            Database.Execute(db =>
                             {
                                 try
                                 {
                                     var data = new Boxed<T> { Value = value };

                                     string serialized = KeyValueEntry.Serialize(data);

                                     db.Table<KeyValueEntry>().Delete(x => x.Cache == CacheName && x.Key == key);

                                     db.Insert(new KeyValueEntry
                                     {
                                         Cache = CacheName,
                                         Key = key,
                                         Value = serialized
                                     });
                                 }
                                 catch (Exception e)
                                 {
                                     CalbedexUtil.ReportError(e);
                                 }
                             });
        }

        /// <summary>
        /// Loads a value for a given key.
        /// </summary>
        public T LoadValue<T>(string key)
        {
            // A missing row, an empty value and any failure all give default(T), so callers can't
            // tell an absent key from a failed read.
            return Database.Execute(db =>
                                    {
                                        try
                                        {
                                            KeyValueEntry entry = db.Table<KeyValueEntry>().FirstOrDefault(x => x.Cache == CacheName && x.Key == key);
                                            if (entry == null || string.IsNullOrEmpty(entry.Value))
                                            {
                                                return default(T);
                                            }
                                            // Reads back the same Boxed<T> wrapper that SaveValue
                                            // wrote, then unwraps it.
                                            var boxedResult = CacheEntry<Boxed<T>>.Deserialize(entry.Value);
                                            return boxedResult.Value;
                                        }
                                        catch (Exception e)
                                        {
                                            CalbedexUtil.ReportError(e);
                                        }
                                        return default(T);
                                    });
        }
    }
}
