/*
 * Keeps the rooms for one building and floor placement, backed by SQLite rows and mirrored in
 * memory. UpdatePlacement changes the placement, empties CurrentRooms and calls the base Reset.
 * LoadFromCache then reads the stored rows that match the placement, and AddRooms indexes them by
 * room, floor and building before choosing CurrentRooms. PersistRooms and SaveToCache write rooms
 * back, replacing the rows for the same buildings and floors. Storage access is guarded by locking
 * the connection, and the in-memory indexes by a separate locker object.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using FM.Service;
using Common.Caching;
using SQLite;

namespace FM.Common.Caching
{
	public class RoomCache_old : ProgramCacheBase
	{ 
		private int _BuildingMasterId = 0;
		public int BuildingMasterId
		{
			get { return _BuildingMasterId;}
			private set
			{
				if(_BuildingMasterId == value)
					return;
				
				_BuildingMasterId = value;
			}
		}
		private int _FloorMasterId = 0;
		public int FloorMasterId
		{
			get { return _FloorMasterId; }
			private set
			{
				if(_FloorMasterId == value)
					return;
				
				_FloorMasterId = value;
			}
		}
		private DateTime TimeStamp;

		/// <summary>
		/// Rooms for the current placement; it is replaced with a new list rather than edited, so
		/// holders of an old reference keep the old list.
		/// </summary>
		public List<RoomInfo> CurrentRooms = new List<RoomInfo>();
		private Dictionary<int, RoomInfo> AllRoomsDictionary= new Dictionary<int, RoomInfo>();

		//dict<Building, dict<Room, RoomInfo>>
		private Dictionary<int, Dictionary<int, RoomInfo>> BuildingToRoomDictionary = new Dictionary<int, Dictionary<int, RoomInfo>>();

		//dict<Floor, dict<Room, RoomInfo>>
		private Dictionary<int, Dictionary<int, RoomInfo>> FloorToRoomDictionary = new Dictionary<int, Dictionary<int, RoomInfo>>();

		/// <summary>
		/// Guards the three dictionaries and the CurrentRooms swap in AddRooms; Database is locked
		/// separately for storage access.
		/// </summary>
		private object locker = new object();

		public RoomCache_old(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<RoomEntry>();
		}
		
		public void UpdatePlacement(int buildingMasterID, int floorMasterId)
		{
			// With the same placement nothing is cleared, so the rooms already loaded stay
			// current.
			if(BuildingMasterId == buildingMasterID && FloorMasterId == floorMasterId)
				return;

			BuildingMasterId = buildingMasterID;
			FloorMasterId = floorMasterId;
			CurrentRooms = new List<RoomInfo>();
			Reset();
		}
		#region Implementation
		protected override void LoadRemoteData()
		{
			TimeStamp = DateTime.Now;
			GetRooms(0);
		}
		
		private void GetRooms(int pageNumber)
		{
		}

		protected override void SaveToCache()
		{
			lock(Database)
			{
				PersistRooms(CurrentRooms);
			}
		}
		
		public void PersistRooms(List<RoomInfo> rooms)
		{
			lock(Database)
			{
				var buildingIds = rooms.Select(x=>x.BuildingMasterId).Distinct().ToList();
				var floorIds = rooms.Select(x=>x.FloorMasterId).Distinct().ToList();
				// Deletes every stored row whose building is any incoming building and whose floor
				// is any incoming floor, which is a cross product: rooms on (1,10) and (2,20) also
				// remove stored rows on (1,20) and (2,10). An empty list deletes nothing and
				// inserts nothing.
				Database.Table<RoomEntry>().Delete(x => buildingIds.Contains(x.BuildingMasterId) && floorIds.Contains(x.FloorMasterId));

				Database.InsertAll(rooms.Select(x=> new RoomEntry{ BuildingMasterId = x.BuildingMasterId, FloorMasterId = x.FloorMasterId, Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			List<RoomInfo> rooms;
			lock(Database)
			{
				// All rows are materialised first, and EqualToFilter then runs in memory against
				// the current placement.
				rooms = Database.Table<RoomEntry>().ToList().Where(EqualToFilter).Select(x=>x.Data).ToList();
			}
			AddRooms(rooms);
			// Success depends on CurrentRooms, which UpdatePlacement emptied and which AddRooms
			// replaces only when the placement's floor or building has rooms.
			return CurrentRooms.Any();
		}

		public override void Clear()
		{
			lock(Database)
			{
				Database.DeleteAll<RoomEntry>();
			}
		}
		
		private bool EqualToFilter(RoomEntry entry)
		{
			// A FloorMasterId of 0 matches every floor of the building; for example, placement
			// (5,0) accepts rows (5,1) and (5,2) but not (6,1).
			return entry.BuildingMasterId == BuildingMasterId && (FloorMasterId == 0 || entry.FloorMasterId == FloorMasterId);
		}
		#endregion

		/// <summary>
		/// Entries accumulate across calls: the indexes are never cleared here, and a repeated
		/// MasterID overwrites the earlier RoomInfo.
		/// </summary>
		private void AddRooms(IEnumerable<RoomInfo> rooms)
		{
			lock(locker)
			{
				foreach(var item in rooms)
				{
					AllRoomsDictionary[item.MasterID] = item;
					
					if(!FloorToRoomDictionary.ContainsKey(item.FloorMasterId))
						FloorToRoomDictionary[item.FloorMasterId] = new Dictionary<int, RoomInfo>();
					
					FloorToRoomDictionary[item.FloorMasterId][item.MasterID] = item;
				
				
					if(!BuildingToRoomDictionary.ContainsKey(item.BuildingMasterId))
						BuildingToRoomDictionary[item.BuildingMasterId] = new Dictionary<int, RoomInfo>();

					BuildingToRoomDictionary[item.BuildingMasterId][item.MasterID] = item;
				}
				
				// Floor wins over building. With FloorMasterId 3 and rooms on floor 3,
				// CurrentRooms becomes that floor's rooms. If floor 3 has none, it falls back to
				// every indexed room of the building. If neither matches, CurrentRooms keeps its
				// previous value.
				if(FloorMasterId > 0 && FloorToRoomDictionary.ContainsKey(FloorMasterId))
					CurrentRooms = FloorToRoomDictionary[FloorMasterId].Values.ToList();
				else if(BuildingMasterId > 0 && BuildingToRoomDictionary.ContainsKey(BuildingMasterId))
					CurrentRooms = BuildingToRoomDictionary[BuildingMasterId].Values.ToList();
			}
		}
		
		public RoomInfo GetRoom(int masterId)
		{
			// Looks across all indexed rooms regardless of the current placement and returns null
			// for unknown IDs; this read does not take locker.
			if(AllRoomsDictionary.ContainsKey(masterId))
				return AllRoomsDictionary[masterId];
			else
				return null;
		}
	}

	/// <summary>
	/// Storage row for one room; the building and floor columns serve the filtering and deletion
	/// above, and the RoomInfo itself travels in the inherited Data.
	/// </summary>
	internal class RoomEntry : CacheEntry<RoomInfo>
	{
		public int BuildingMasterId {get;set;}
		public int FloorMasterId {get;set;}
	}
}
