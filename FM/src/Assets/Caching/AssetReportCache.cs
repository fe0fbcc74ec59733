/*
 * Caches one asset report per MasterID in SQLite. A remote load fetches the report for the current
 * MasterID, and saving and loading touch only that MasterID's row.
 */
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Assets.Caching
{
	public class AssetReportCache : ProgramCacheBase
	{
		/// <summary>
		/// Must be set before loading or saving; 0 by default.
		/// </summary>
		public int MasterID { get; set; }
		AssetReport Item;

		public AssetReportCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<AssetReportEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetAssetReport(MasterID, LoadRemoteFailed, r =>
			{
				Item = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				// Only this master's row is replaced, so reports of other masters stay; Clear, by
				// contrast, deletes them all.
				Database.Table<AssetReportEntry>().Delete(x => x.MasterID == MasterID);
				Database.Insert(new AssetReportEntry { MasterID = MasterID, Data = Item });
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				Item = Database.Table<AssetReportEntry>().FirstOrDefault(x => x.MasterID == MasterID)?.Data;
				return Item != null;
			}
		}

		public override void Clear()
		{
			Item = null;
			lock (Database)
			{
				Database.DeleteAll<AssetReportEntry>();
			}
		}
	}

	class AssetReportEntry : CacheEntry<AssetReport>
	{
		public int MasterID { get; set; }
	}
}
