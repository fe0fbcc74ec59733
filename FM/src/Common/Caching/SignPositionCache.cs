/*
 * Holds the full list of sign positions, loaded either from the web service or from SQLite rows,
 * and indexes it three ways. Both load paths replace SignPositions and then call
 * MakeSignPositionDictionary, so the floor, drawing and GPS indexes describe the current list.
 * SaveToCache replaces every stored row with that list.
 */
using System.Collections.Generic;
using FM.Service;
using System.Linq;
using Common.Caching;

namespace FM.Common.Caching
{
	public class SignPositionCache : ProgramCacheBase
	{ 
		public List<SignPosition> SignPositions {get;private set;} = new List<SignPosition>();
		
		private Dictionary<int, List<SignPosition>> SignPositionDict = new Dictionary<int, List<SignPosition>>();
		private List<SignPosition> SignPositionGPSList = new List<SignPosition>();

		//dict<FloorMasterId, List<SignPosition>>
		private Dictionary<int, List<SignPosition>> FloorToSignPositionDict = new Dictionary<int, List<SignPosition>>();
	

		public SignPositionCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<SignPositionEntry>();
		}

		protected override void LoadRemoteData()
		{
			WS.S.BeginGetSignPositions(LoadRemoteFailed, (r=>
			{
				// The list is replaced and the indexes rebuilt before FinishedUpdating, so the
				// indexes match the new list when completion is reported.
				SignPositions = r;
				MakeSignPositionDictionary();
				FinishedUpdating(true);
			}));
		}

		protected override void SaveToCache()
		{
			lock(Database)
			{
				Database.DeleteAll<SignPositionEntry>();
				Database.InsertAll(SignPositions.Select(x=> new SignPositionEntry{ Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock(Database)
			{
				SignPositions =  Database.Table<SignPositionEntry>().ToList().Select(x=>x.Data).ToList();
			}

			MakeSignPositionDictionary();
			return SignPositions.Any();
		}

		public override void Clear()
		{
			lock(Database)
			{
				Database.DeleteAll<SignPositionEntry>();
			}
		}

		private void MakeSignPositionDictionary()
		{
			// Fresh collections each time, so positions from a previous list never linger in any
			// index.
			SignPositionDict = new Dictionary<int, List<SignPosition>>();
			SignPositionGPSList = new List<SignPosition>();
			FloorToSignPositionDict = new Dictionary<int, List<SignPosition>>();

			foreach(var pos in SignPositions)
			{
				// Each position lands in exactly one index, floor first. FloorMasterID 4 with
				// DrawingMasterID 9 goes only under floor 4. A drawing ID is used only when the
				// floor ID is 0 or less, and a position with neither goes to the GPS list.
				if(pos.FloorMasterID > 0)
				{
					if(!FloorToSignPositionDict.ContainsKey(pos.FloorMasterID))
						FloorToSignPositionDict[pos.FloorMasterID] = new List<SignPosition>();

					FloorToSignPositionDict[pos.FloorMasterID].Add(pos);
				}
				else if(pos.DrawingMasterID > 0)
				{
					if(!SignPositionDict.ContainsKey(pos.DrawingMasterID))
						SignPositionDict[pos.DrawingMasterID] = new List<SignPosition>();

					SignPositionDict[pos.DrawingMasterID].Add(pos);
				}
				else
				{
					SignPositionGPSList.Add(pos);
				}
			}
		}

		public List<SignPosition> GetSignPositionsForDrawing(int masterId)
		{
			// Returns the internal list for that drawing, not a copy, or null when no position
			// references it.
			if(SignPositionDict.ContainsKey(masterId))
				return SignPositionDict[masterId];
			else
				return null;
		}

		public List<SignPosition> GetSignPositionsForGPS()
		{
			// Empty but not null once built; callers receive the internal list itself.
			return SignPositionGPSList;
		}

		public List<SignPosition> GetSignPositionsForFloor(int floorMasterID)
		{
			// Drawing-only positions never appear here, and an unknown floor gives null rather
			// than an empty list.
			if(FloorToSignPositionDict.ContainsKey(floorMasterID))
				return FloorToSignPositionDict[floorMasterID];
			else
				return null;
		}
	}

	/// <summary>
	/// Storage row whose inherited Data holds one SignPosition.
	/// </summary>
	internal class SignPositionEntry : CacheEntry<SignPosition>
	{
	}
}
