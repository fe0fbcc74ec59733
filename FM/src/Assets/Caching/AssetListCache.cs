/*
 * Caches the asset folder list fetched for the current Filter, one SQLite row per item. A remote
 * load replaces Items, saving replaces all rows, and loading reads them back.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Assets.Caching
{
	public class AssetListCache : ProgramCacheBase
	{
		/// <summary>
		/// Set the filter before a remote load; the cached rows do not record which filter produced
		/// them.
		/// </summary>
		public AssetFilter Filter { get; set; } = new AssetFilter();
		List<AssetListItem> Items = new List<AssetListItem>();

		public AssetListCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<AssetListEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetAssetFolderList(Filter, LoadRemoteFailed, r =>
			{
				Items = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<AssetListEntry>();
				Database.InsertAll(Items.Select(x => new AssetListEntry { Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				Items = Database.Table<AssetListEntry>().ToList().Select(x => x.Data).ToList();
				// An empty list reads back as no cache.
				return Items.Any();
			}
		}

		public override void Clear()
		{
			Items = new List<AssetListItem>();
			lock (Database)
			{
				Database.DeleteAll<AssetListEntry>();
			}
		}
	}

	class AssetListEntry : CacheEntry<AssetListItem>
	{
	}
}
