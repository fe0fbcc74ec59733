/*
 * Caches the single asset hierarchy record from the web service in one SQLite row. A remote load
 * keeps the record in Item, saving replaces the table's only row with it, and loading reads that
 * row back.
 */
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Assets.Caching
{
	public class AssetHierarchyCache : ProgramCacheBase
	{
		AssetCacheData Item;

		public AssetHierarchyCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<AssetHierarchyEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetAssetCacheData(LoadRemoteFailed, r =>
			{
				Item = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<AssetHierarchyEntry>();
				Database.Insert(new AssetHierarchyEntry { Data = Item });
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				// A missing row and a row with no data both count as no cache.
				Item = Database.Table<AssetHierarchyEntry>().FirstOrDefault()?.Data;
				return Item != null;
			}
		}

		public override void Clear()
		{
			Item = null;
			lock (Database)
			{
				Database.DeleteAll<AssetHierarchyEntry>();
			}
		}
	}

	class AssetHierarchyEntry : CacheEntry<AssetCacheData>
	{
	}
}
