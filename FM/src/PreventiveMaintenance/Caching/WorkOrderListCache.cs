/*
 * Caches the compact work-order list of one folder in SQLite through ProgramCacheBase.
 * LoadRemoteData fetches the folder in FolderID, SaveToCache replaces the stored rows with the
 * list in memory, and LoadFromCache reads them back. All table access is locked on the connection.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.PreventiveMaintenance.Caching
{
	public class WorkOrderListCache : ProgramCacheBase
	{
		public int FolderID { get; set; }
		List<WorkOrderCompactItem> Items = new List<WorkOrderCompactItem>();

		public WorkOrderListCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<WorkOrderListEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetWorkOrderFolder(FolderID, LoadRemoteFailed, r =>
			{
				// The list is replaced before FinishedUpdating(true) is called.
				Items = r;
				FinishedUpdating(true);
			});
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				// Rows carry no FolderID, so the table holds one folder's list at a time.
				Database.DeleteAll<WorkOrderListEntry>();
				Database.InsertAll(Items.Select(x => new WorkOrderListEntry { Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				Items = Database.Table<WorkOrderListEntry>().ToList().Select(x => x.Data).ToList();
				// An empty table reports false, the same result as having no cache at all.
				return Items.Any();
			}
		}

		public override void Clear()
		{
			Items = new List<WorkOrderCompactItem>();
			lock (Database)
			{
				Database.DeleteAll<WorkOrderListEntry>();
			}
		}
	}

	class WorkOrderListEntry : CacheEntry<WorkOrderCompactItem>
	{
	}
}
