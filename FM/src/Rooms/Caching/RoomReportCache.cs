/*
 * Caches a room report for one MasterID and the room list for the current building and floor, both
 * in memory and in two SQLite tables. It overrides the ProgramCacheBase hooks that load from the
 * local cache, load from the server and save back. Setting MasterID or changing the placement
 * through UpdatePlacement clears the state that depends on it and calls Reset. Rooms arrive page
 * by page and are merged into three dictionaries, by room, by floor and by building, from which
 * CurrentRooms is rebuilt. locker guards the dictionaries, and locking Database serializes SQLite
 * access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using FM.Service;
using SQLite;

namespace FM.Rooms.Caching
{
    public class RoomReportCache : ProgramCacheBase
    {
        public static RoomReportCache Instance;

        DateTime TimeStamp;

        int _BuildingMasterId;
        public int BuildingMasterId
        {
            get => _BuildingMasterId;
            private set
            {
                if (_BuildingMasterId == value) return;
                _BuildingMasterId = value;
            }
        }

        int _FloorMasterId;
        public int FloorMasterId
        {
            get => _FloorMasterId;
            private set
            {
                if (_FloorMasterId == value) return;
                _FloorMasterId = value;
            }
        }

        int masterID;
        public int MasterID
        {
            get => masterID;
            // Report and Room are cleared only when the ID actually changes, but Reset runs on
            // every assignment, even with the same value.
            set
            {
                if (value != masterID)
                {
                    masterID = value;

                    Report = null;
                    Room = null;
                }
                Reset();
            }
        }
        public ViewReport Report { get; private set; }
        public RoomMobile Room { get; private set; }
        
        public List<RoomMobile> CurrentRooms = new List<RoomMobile>();
        Dictionary<int, RoomMobile> AllRoomsDictionary = new Dictionary<int, RoomMobile>();
        Dictionary<int, Dictionary<int, RoomMobile>> BuildingToRoomDictionary = new Dictionary<int, Dictionary<int, RoomMobile>>();
        Dictionary<int, Dictionary<int, RoomMobile>> FloorToRoomDictionary = new Dictionary<int, Dictionary<int, RoomMobile>>();

        object locker = new object();

        public RoomReportCache(ExtendedSQLiteConnection database) : base(database)
        {
            Database.CreateTable<RoomReportEntry>();
            Database.CreateTable<RoomEntry>();
        }

        public void UpdatePlacement(int buildingMasterID, int floorMasterId)
        {

            // Nothing happens when the placement is unchanged. Otherwise CurrentRooms starts
            // empty, while the dictionaries keep rooms from earlier placements.
            if (BuildingMasterId == buildingMasterID && FloorMasterId == floorMasterId) return;

            BuildingMasterId = buildingMasterID;
            FloorMasterId = floorMasterId;
            CurrentRooms = new List<RoomMobile>();
            Reset();
        }



        /// <summary>
        /// The report request and the room paging can both run, and each one ends in
        /// FinishedUpdating. If neither ID is positive, no request is sent here.
        /// </summary>
        protected override void LoadRemoteData()
        {
            Updating = true;
            if (MasterID > 0)
            {
                WS.S.BeginGetRoomReport(MasterID, LoadRemoteFailed, r =>
                {
                    Report = r.Report;
                    Room = r.Room;
                    FinishedUpdating(true);
                });
            }

            if (BuildingMasterId > 0)
            {
                TimeStamp = DateTime.Now;
                GetRooms(0);
            }
        }

        void GetRooms(int pageNumber)
        {
            // On Android every request uses page -1, because the next call resets pageNumber + 1
            // back to -1 again.
            if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android)
            {
                pageNumber = -1;
            }

            // Captures the placement at request time so the callback below can tell whether it has
            // since changed.
            int buildingMasterId = BuildingMasterId;
            int floorMasterId = FloorMasterId;
            if (WS.IsHelpDesk)
            {
                WS.S.BeginGetRoomResponseForPlacementHelpDesk(0, buildingMasterId, floorMasterId, pageNumber, LoadRemoteFailed, r =>
                {
                    AddRooms(r.Rooms);

                    // Paging ends on the last page or on an empty page.
                    if (r.IsLastPage || r.Rooms.Count == 0)
                    {
                        FinishedUpdating(true);
                        return;
                    }

                    // Listeners are notified after each intermediate page, so partial room lists
                    // become visible.
                    DispatchCacheChanged();

                    // After a placement change, the page just received is still merged, but no
                    // further pages are requested.
                    if (buildingMasterId == BuildingMasterId && floorMasterId == FloorMasterId)
                    {
                        GetRooms(pageNumber + 1);
                    }
                });
            }
            else
            {
                WS.S.BeginGetRoomResponseForPlacement(0, buildingMasterId, floorMasterId, pageNumber, LoadRemoteFailed, r =>
                {
                    AddRooms(r.Rooms);

                    if (r.IsLastPage || r.Rooms.Count == 0)
                    {
                        FinishedUpdating(true);
                        return;
                    }

                    DispatchCacheChanged();

                    if (buildingMasterId == BuildingMasterId && floorMasterId == FloorMasterId)
                    {
                        GetRooms(pageNumber + 1);
                    }
                });
            }
        }

        /// <summary>
        /// The report row is written even when Report is null. Rooms are written only when there
        /// are some.
        /// </summary>
        protected override void SaveToCache()
        {
            SaveReport(MasterID, Report, Room);
            if (CurrentRooms.Count > 0)
                PersistRooms(CurrentRooms);
        }

        protected override bool LoadFromCache()
        {
            // Returns true if either a report entry or any room rows were found locally.
            List<RoomEntry> rooms = LoadRooms(BuildingMasterId, FloorMasterId);
            AddRooms(rooms.Select(x => x.Data));
            RoomReportEntry entry = GetEntry();

            if (entry != null)
            {
                Report = entry.Data.Report;
                Room = entry.Data.Room;
                return true;
            }

            return rooms.Count > 0;
        }

        /// <summary>
        /// Only the SQLite tables are emptied. The in-memory dictionaries and CurrentRooms stay as
        /// they are.
        /// </summary>
        public override void Clear()
        {
            lock (Database)
            {
                Database.DeleteAll<RoomReportEntry>();
                Database.DeleteAll<RoomEntry>();
            }
        }



        /// <summary>
        /// A room with an existing MasterID overwrites the older copy in all three maps.
        /// CurrentRooms prefers the current floor and falls back to the whole building. For
        /// example, with FloorMasterId 0 and BuildingMasterId 5, it becomes every known room of
        /// building 5. If neither is known, CurrentRooms is left as it was.
        /// </summary>
        void AddRooms(IEnumerable<RoomMobile> rooms)
        {
            lock (locker)
            {

                foreach (var r in rooms)
                {
                    AllRoomsDictionary[r.MasterID] = r;
                    if (!FloorToRoomDictionary.ContainsKey(r.FloorMasterId))
                    {
                        FloorToRoomDictionary[r.FloorMasterId] = new Dictionary<int, RoomMobile>();
                    }
                    FloorToRoomDictionary[r.FloorMasterId][r.MasterID] = r;

                    if (!BuildingToRoomDictionary.ContainsKey(r.BuildingMasterId))
                    {
                        BuildingToRoomDictionary[r.BuildingMasterId] = new Dictionary<int, RoomMobile>();
                    }
                    BuildingToRoomDictionary[r.BuildingMasterId][r.MasterID] = r;
                }
                if (FloorMasterId > 0 && FloorToRoomDictionary.ContainsKey(FloorMasterId))
                {
                    CurrentRooms = FloorToRoomDictionary[FloorMasterId].Values.ToList();
                }
                else if (BuildingMasterId > 0 && BuildingToRoomDictionary.ContainsKey(BuildingMasterId))
                {
                    CurrentRooms = BuildingToRoomDictionary[BuildingMasterId].Values.ToList();
                }
            }
        }

        public void PersistRooms(List<RoomMobile> rooms)
        {
            lock (Database)
            {
                var buildingIds = rooms.Select(x => x.BuildingMasterId).Distinct().ToList();
                var floorIds = rooms.Select(x => x.FloorMasterId).Distinct().ToList();
                // Deletes every row whose building ID and floor ID each appear somewhere in the
                // incoming list. Rooms for (1,10) and (2,20) therefore also remove stored rows for
                // (1,20).
                Database.Table<RoomEntry>().Delete(x => buildingIds.Contains(x.BuildingMasterId) && floorIds.Contains(x.FloorMasterId));
                Database.InsertAll(rooms.Select(x => new RoomEntry() { BuildingMasterId = x.BuildingMasterId, FloorMasterId = x.FloorMasterId, Data = x }), true);
            }
        }

        /// <summary>
        /// Updates the row for masterID in place if one exists, otherwise inserts a new one.
        /// </summary>
        public void SaveReport(int masterID, ViewReport report, RoomMobile Room)
        {
            lock (Database)
            {
                RoomReportEntry entry = Database.Table<RoomReportEntry>().FirstOrDefault(x => x.MasterID == masterID);

                if (entry != null)
                {
                    entry.Data.Report = report;
                    entry.Data.Room = Room;
                    entry.ResetSerialized();
                    Database.Update(entry);
                    return;
                }
                entry = new RoomReportEntry()
                {
                    MasterID = masterID,
                    Data = new RoomReportData
                    {
                        Report = report,
                        Room = Room
                    }
                };
                Database.Insert(entry);
            }
        }

        List<RoomEntry> LoadRooms(int buildingMasterId, int floorMasterId)
        {
            lock (Database)
            {
                // A floorMasterId of zero or less matches every floor of the building.
                return Database.Table<RoomEntry>().Where(x => x.BuildingMasterId == buildingMasterId && (floorMasterId <= 0 || x.FloorMasterId == floorMasterId)).ToList();
            }
        }

        RoomReportEntry GetEntry()
        {
            lock (Database)
            {
                return Database.Table<RoomReportEntry>().FirstOrDefault(x => x.MasterID == MasterID);
            }
        }

        /// <summary>
        /// Looks only in memory and returns null for unknown IDs.
        /// </summary>
        public RoomMobile GetRoom(int masterId)
        {
            lock (locker)
            {
                if (AllRoomsDictionary.ContainsKey(masterId))
                {
                    return AllRoomsDictionary[masterId];
                }
            }

            return null;
        }

        /// <summary>
        /// Falls back to an unrestricted server fetch when the room is not held in memory. Any
        /// exception yields null, and the fetched room is not added to the dictionaries.
        /// </summary>
        public async Task<RoomMobile> GetRoomAsync(int masterId)
        {
            lock (locker)
            {
                if (AllRoomsDictionary.ContainsKey(masterId))
                {
                    return AllRoomsDictionary[masterId];
                }
            }
            try
            {
                return await WS.S.GetRoomUnrestrictedAsync(masterId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    class RoomReportEntry : CacheEntry<RoomReportData>
    {
        public int ObjectType { get; set; }

        public int MasterID { get; set; }
    }

    class RoomReportData
    {
        public ViewReport Report { get; set; }

        public RoomMobile Room { get; set; }
    }

    class RoomEntry : CacheEntry<RoomMobile>
    {
        public int BuildingMasterId { get; set; }
        public int FloorMasterId { get; set; }
    }
}
