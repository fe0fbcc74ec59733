/*
 * Caches the product list fetched with the current Filter as one SQLite row per product. A remote
 * load replaces Items, SaveToCache swaps every stored row for them, and LoadFromCache reads them
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Assets.Caching
{
	public class ProductListCache : ProgramCacheBase
	{
		/// <summary>
		/// Changing it does not touch the stored rows, which hold whatever the last saved load
		/// returned.
		/// </summary>
		public ProductFilter Filter { get; set; } = new ProductFilter();
		List<ProductListItem> Items = new List<ProductListItem>();

		public ProductListCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<ProductListEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetProductList(Filter, LoadRemoteFailed, r =>
			{
				Items = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<ProductListEntry>();
				Database.InsertAll(Items.Select(x => new ProductListEntry { Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				// No stored rows, or an empty saved list, count as no cache.
				Items = Database.Table<ProductListEntry>().ToList().Select(x => x.Data).ToList();
				return Items.Any();
			}
		}

		public override void Clear()
		{
			Items = new List<ProductListItem>();
			lock (Database)
			{
				Database.DeleteAll<ProductListEntry>();
			}
		}
	}

	class ProductListEntry : CacheEntry<ProductListItem>
	{
	}
}
