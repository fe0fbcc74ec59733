/*
 * Caches the asset folders for one building, floor and room, chosen by an AssetFilter. Each folder
 * is stored as its own row tagged with the filter's three ids. SaveToCache replaces only the rows
 * of the current triple, and LoadFromCache picks them out again. A building id of 0 turns off both
 * loading paths: the remote load reports success without a request, and the cache load reports a
 * miss.
 */
using Common;
using Common.Caching;
using FM.Service;
using static FM.Service.WS;
using System.Collections.Generic;
using System.Linq;

namespace FM.Assets.Caching
{
    public class AssetFolderCache : ProgramCacheBase
    {
        /// <summary>
        /// Assigning a new filter empties Folders and calls Reset, so folders for the old location
        /// do not show under the new one.
        /// </summary>
        public AssetFilter Filter
        {
            get { return _Filter; }
            set
            {
                _Filter = value;
                Folders = new List<AssetFolder>();
                Reset();
            }
        }

        /// <summary>
        /// Reads 0 when Filter is null, which LoadRemoteData and LoadFromCache treat as no building
        /// chosen. The setter changes the current filter in place; unlike assigning Filter, it
        /// leaves Folders as they are and calls no Reset.
        /// </summary>
        public int FilterBuildingMasterId
        {
            get { return Filter?.BuildingMasterId ?? 0; }
            set { Filter.BuildingMasterId = value; }
        }

        public int FilterRoomMasterId
        {
            get { return Filter?.RoomMasterId ?? 0; }
            set { Filter.RoomMasterId = value; }
        }

        AssetFilter _Filter = new AssetFilter();

        public List<AssetFolder> Folders { get; private set; } = new List<AssetFolder>();

        public AssetFolderCache(ExtendedSQLiteConnection database) : base(database)
        {
            Database.CreateTable<AssetFolderEntry>();
        }

        protected override void LoadRemoteData()
        {
            if (FilterBuildingMasterId == 0)
            {
                // Reports success without touching Folders, so whatever they held stays.
                FinishedUpdating(true);
                return;

            }

            S.BeginGetAssetFolders(
                Filter,
                LoadRemoteFailed,
                r => {
                    Folders = r;
                    FinishedUpdating(true);
                });
        }

        public override void Clear()
        {
            lock (Database)
            {
                Database.DeleteAll<AssetFolderEntry>();
            }
        }

        protected override void SaveToCache()
        {
            lock (Database)
            {
                // Example: with building 5, floor 0 and room 12, only rows carrying exactly those
                // three ids are deleted. Each current folder then gets a new row with the same
                // ids.
                Database.Table<AssetFolderEntry>().Delete(x => x.BuildingMasterId == Filter.BuildingMasterId && x.FloorMasterId == Filter.FloorMasterId && x.RoomMasterId == Filter.RoomMasterId);

                Database.InsertAll(Folders.Select(x => new AssetFolderEntry {
                    BuildingMasterId = Filter.BuildingMasterId,
                    FloorMasterId = Filter.FloorMasterId,
                    RoomMasterId = Filter.RoomMasterId,
                    Data = x
                }));
            }
        }

        protected override bool LoadFromCache()
        {
            if (FilterBuildingMasterId == 0)
                return false;
            
            lock (Database)
            {
                // All rows are read, and matching against the filter happens in memory through
                // EqualToFilter, not in the table query.
                var items = Database.Table<AssetFolderEntry>().ToList();

                Folders = items
                    .Where(EqualToFilter)
                    .ToList()
                    .Select(x => x.Data)
                    .ToList();

                // A location whose rows match nothing returns false, the same as having nothing
                // saved.
                return Folders.Any();
            }
        }

        bool EqualToFilter(AssetFolderEntry entry)
        {
            return entry.BuildingMasterId == Filter.BuildingMasterId && entry.FloorMasterId == Filter.FloorMasterId &&
                   entry.RoomMasterId == Filter.RoomMasterId;
        }
    }

    /// <summary>
    /// Table row for one folder. The three ids record the filter it was saved under and are
    /// compared against the current Filter.
    /// </summary>
    public class AssetFolderEntry : CacheEntry<AssetFolder>
    {
        public int BuildingMasterId { get; set; }
        public int FloorMasterId { get; set; }
        public int RoomMasterId { get; set; }
    }
}
