/*
 * Caches the floor list from the web service, one SQLite row per floor. A remote load replaces
 * Items, saving rewrites the table, loading reads it back, and Clear empties both.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Common.Caching
{
	public class FloorCache : ProgramCacheBase
	{
		List<FloorInfo> Items = new List<FloorInfo>();

		public FloorCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<FloorEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetFloors(LoadRemoteFailed, r =>
			{
				Items = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<FloorEntry>();
				Database.InsertAll(Items.Select(x => new FloorEntry { Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				// ToList runs the query inside the lock; an empty table makes the load report no
				// cache.
				Items = Database.Table<FloorEntry>().ToList().Select(x => x.Data).ToList();
				return Items.Any();
			}
		}

		public override void Clear()
		{
			Items = new List<FloorInfo>();
			lock (Database)
			{
				Database.DeleteAll<FloorEntry>();
			}
		}
	}

	class FloorEntry : CacheEntry<FloorInfo>
	{
	}
}
