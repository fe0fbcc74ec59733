/*
 * Caches the full list of work order folders as one table row per folder, replacing them all on
 * each save. It also gives the badge count and the header a folder sits under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Caching;
using static FM.Service.WS;
using FM.Service;

namespace FM.Common.Caching
{
	public class WorkOrderFolderCache : ProgramCacheBase
	{
		public List<WorkOrderFolder> Folders { get; private set; } = new List<WorkOrderFolder>();

		public WorkOrderFolderCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<WorkOrderFolderEntry>();
		}

		/// <summary>
		/// Sums CountNumber over the folders marked ShowOnBadge. A total of 0, or a null Folders,
		/// becomes null; badge folders with counts 3 and 0 give 3.
		/// </summary>
		public int? GetInboxCount()
		{
			var folders = Folders;
			var count = folders?.Where(x => x.ShowOnBadge).Sum(x => x.CountNumber);
			return count > 0 ? count : null;
		}

		/// <summary>
		/// Because this is async void, any exception from the awaited call is caught here and
		/// passed to LoadRemoteFailed.
		/// </summary>
		protected override async void LoadRemoteData()
		{
			try
			{
				Folders = (await S.GetWorkOrderFoldersAsync()).Folders;
				FinishedUpdating(true);
			}
			catch (Exception e)
			{
				LoadRemoteFailed(e);
			}
		}

		protected override void SaveToCache()
		{
			lock (Database)
			{
				Database.DeleteAll<WorkOrderFolderEntry>();

				Database.InsertAll(Folders.Select(x => new WorkOrderFolderEntry { Data = x }));
			}

		}

		public override void Clear()
		{
			lock (Database)
			{
				Database.DeleteAll<WorkOrderFolderEntry>();
			}
		}

		protected override bool LoadFromCache()
		{
			lock (Database)
			{
				var items = Database.Table<WorkOrderFolderEntry>().ToList();
				Folders = items.Select(x => x.Data).ToList();
				// An empty table gives false.
				return Folders.Any();
			}
		}

		public string GetHeaderOfFolder(WorkOrderFolder folder)
		{
			// Returns null for the first folder or for one that List.IndexOf cannot find.
			// Otherwise it returns the name of the nearest header before the folder: in [H1, A,
			// H2, B], folder B gives H2.
			var i = Folders.IndexOf(folder);
			if (i > 0)
			{
				var precedingFolders = Folders.Take(i);
				return precedingFolders.LastOrDefault(x => x.IsHeader)?.Name;
			}
			return null;
		}
	}

	class WorkOrderFolderEntry : CacheEntry<WorkOrderFolder>
	{

	}
}
