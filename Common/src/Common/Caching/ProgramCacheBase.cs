/*
 * Base for caches that mirror server data in the local database and refresh it once it is older
 * than ExpirationTime. Poke loads stored data once, through LoadFromCache and the persisted
 * LastUpdated time, then calls Update when data is missing or expired. Update sets Updating and
 * calls LoadRemoteData, which must end in FinishedUpdating or LoadRemoteFailed to clear that flag.
 * FinishedUpdating saves through SaveToCache and stamps LastUpdated, which is stored with
 * SaveValue in a key-value table shared by all caches.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared.Xml;
using static CalbedexID.ClientLib.RPC.BaseClient;
using SQLite;

namespace Common.Caching
{
	public abstract class ProgramCacheBase : ICache
	{
		protected ExtendedSQLiteConnection Database;
		/// <summary>
		/// Always false here, so a missing-argument error while reading the cache is reported and
		/// then ignored rather than rethrown.
		/// </summary>
		bool ThrowOnArgumentMissingException = false;

		#region Abstract methods

		/// <summary>Performs calls to the server, and when done a call to FinishedUpdating or LoadRemoteFailed must be made</summary>
		protected abstract void LoadRemoteData();
		protected abstract void SaveToCache();
		protected abstract bool LoadFromCache();

		#endregion

		#region Events

		public event EventHandler CacheChanged;
		public event EventHandler StatusChanged;
		public event EventHandler Failed;
		#endregion

		#region Properties
		public DateTime? LastUpdated { get; protected set; }

		/// <summary>
		/// The runtime type name keeps each subclass's rows apart in the shared key-value table.
		/// </summary>
		string CacheName => GetType().Name;

		/// <summary>
		/// A null ExpirationTime never expires, and a missing LastUpdated counts as expired.
		/// Example: updated at 10:00 with the 30-minute default, the age at 10:31 is 31 minutes, so
		/// the cache is expired.
		/// </summary>
		bool Expired
		{
			get
			{
				if (ExpirationTime == null)
				{
					return false;
				}

				if (LastUpdated != null)
				{
					var age = DateTime.Now - LastUpdated;
					return age > ExpirationTime;
				}

				return true;
			}
		}

		protected TimeSpan? ExpirationTime { get; set; } = TimeSpan.FromMinutes(30);
		#endregion

		protected ProgramCacheBase(ExtendedSQLiteConnection database)
		{
			Database = database;
			CreateTableLocked<KeyValueEntry>();
		}

		protected int CreateTableLocked<T>() => Database.Execute(db => (int)db.CreateTable<T>());

		#region KeyValueCache
		class KeyValueEntry : CacheEntry<object>
		{
			public string Cache { get; set; }
			public string Key { get; set; }
			public string Value { get; set; }
		}

		class Boxed<T>
		{
			public T Value { get; set; }
		}

		#endregion

		public virtual void Clear() { }
		public bool DataLoaded { get; private set; }

		public void Update(bool loadFromCache = false, bool stopIfUpdating = true)
		{
			if (loadFromCache)
			{
				Poke(false);
			}

			if (stopIfUpdating && Updating)
			{
				// With stopIfUpdating set, a call made during a running remote load returns early,
				// so LoadRemoteData is not started twice.
				return;
			}

			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				Updating = false;
				DispatchStatusChanged();
				return;
			}

			Updating = true;
			DispatchStatusChanged();
			LoadRemoteData();
		}

		public void Poke(bool canUpdate = true, bool forceCacheLoad = false)
		{
			if (!DataLoaded || forceCacheLoad)
			{
				LoadingLocalData = true;
				DispatchStatusChanged();

				bool cacheHasData = false;
				try
				{
					cacheHasData = LoadFromCache();
					LastUpdated = LoadValue<DateTime?>("LastUpdated");
				}
				catch (Serializer.ArgumentMissingException ex)
				{
					CalbedexUtil.ReportError(ex);
					if (ThrowOnArgumentMissingException)
					{
						LoadingLocalData = false;
						DispatchStatusChanged();
						throw;
					}
				}
				catch (Exception)
				{
					LoadingLocalData = false;
					DispatchStatusChanged();
					throw;
				}

				if (cacheHasData)
				{
					DataLoaded = true;
					DispatchCacheChanged();
				}
			}

			if (canUpdate)
			{
				// Update(false) keeps stopIfUpdating true, so a load already in progress is not
				// restarted.
				if (Expired || !DataLoaded)
				{
					Update(false);
				}
			}

			LoadingLocalData = false;
			DispatchStatusChanged();
		}

		protected void DispatchCacheChanged() => CacheChanged?.Invoke(this, null);

		protected void DispatchFailed() => Failed?.Invoke(this, null);

		protected void DispatchStatusChanged() => StatusChanged?.Invoke(this, null);

		protected void FinishedUpdating(bool saveToCache = true)
		{
			Updating = false;
			UpdateFailed = false;

			if (saveToCache)
			{
				SaveToCache();
			}

			DataLoaded = true;
			LastUpdated = DateTime.Now;

			DispatchCacheChanged();
			DispatchStatusChanged();

			// Persisting the timestamp lets a later Poke on a fresh instance judge expiry from it.
			SaveValue("LastUpdated", LastUpdated);
		}

		protected void LoadRemoteFailed(Exception e, XElement x = null)
		{
			// Network failures, and exceptions with exactly this message, count as lost
			// connectivity and are not reported; the flags and events are updated either way.
			if (!(e is NetworkException || e.Message == "Error getting response stream (ReadDone1): ReceiveFailure")) // Not reported as missing internet access
			{
				CalbedexUtil.ReportError(e, x?.ToString());
			}
			Updating = false;
			UpdateFailed = true;
			DispatchFailed();
			DispatchStatusChanged();
		}

		public virtual void Reset()
		{
			DataLoaded = false;
			LastUpdated = null;
			Updating = false;
		}

		#region SaveValue/Load
		public void SaveValue<T>(string key, T value)
		{
			Database.Execute(db =>
			{
				try
				{
					string serialized = CacheEntry<object>.Serialize(new Boxed<T> { Value = value }, "Data");
					// Delete-then-insert keeps at most one row per cache and key.
					db.Table<KeyValueEntry>().Delete(x => x.Cache == CacheName && x.Key == key);
					db.Insert(new KeyValueEntry { Cache = CacheName, Key = key, Value = serialized });
				}
				catch(Exception e)
				{
					CalbedexUtil.ReportError(e);
				}
			});
		}

		public T LoadValue<T>(string key)
			=> Database.Execute(db =>
			{
				try
				{
					var entry = db.Table<KeyValueEntry>().FirstOrDefault(x => x.Cache == CacheName && x.Key == key);
					// A missing row, an empty value or a failed deserialization all yield
					// default(T), so LastUpdated reads as null for a new cache.
					if (entry == null || string.IsNullOrEmpty(entry.Value))
					{
						return default(T);
					}
					var setting = CacheEntry<Boxed<T>>.Deserialize(entry.Value);
					return setting.Value;
				}
				catch (Exception e)
				{
					CalbedexUtil.ReportError(e);
					return default(T);
				}
			});
		#endregion
	}
}
