/*
 * Indexes topics so callers can find which ones apply to a room, asset, lot or building. Topics
 * arrive from the web service or from SQLite rows and pass through UpdateTopics. UpdateTopics
 * calls Clear to recreate every collection and delete the stored rows, fills the indexes, then
 * writes all topics back with SaveToCache. The index properties start null and only Clear creates
 * them, so GetTopics for a CommonQRObject checks for null and reloads from the stored rows first.
 * Room and asset lookups combine global topics with category or classification matches, then keep
 * only the topics valid for the given building.
 */
using System.Collections.Generic;
using System.Linq;
using FM.Service;
using Common.Caching;
using System;

namespace FM.Common.Caching
{
	public class TopicCache : ProgramCacheBase
	{
		public static TopicCache Instance;

		public Dictionary<int, TopicMobile> TopicMobileDict {get;set;}
		public List<TopicMobile> GlobalLotTopics {get;set;}
		public List<TopicMobile> GlobalRoomTopics {get;set;}
		public List<TopicMobile> GlobalAssetTopics {get;set;}
		
		/// <summary>
		/// IDs of topics with ValidForAllBuildings set; GetValidTopicsForBuilding merges them into
		/// every building's valid set.
		/// </summary>
		public List<int> TopicIdsValidForAllBuildings {get;set;}
		/// <summary>
		/// Maps a building ID to the topics listed in ValidForBuildingIds; topics valid for all
		/// buildings are kept out of this map.
		/// </summary>
		public Dictionary<int, List<int>> BuildingToValidTopics {get;set;}

		public Dictionary<string, List<TopicMobile>> ClassificationNameToTopicMobileDict {get;set;}
		public Dictionary<int, List<TopicMobile>> ClassificationIdToTopicMobileDict {get;set;}
		public Dictionary<string, List<TopicMobile>> RoomCategoryToTopicMobileDict {get;set;}
		
		//lot master id to topic list mapping for lot topics
		public Dictionary<int, List<TopicMobile>> LotMasterIdToTopicMobileDict {get;set;}

		public TopicCache(ExtendedSQLiteConnection database) : base(database)
		{
			Database.CreateTable<TopicEntry>();
		}
		
		protected override void LoadRemoteData()
		{
			WS.S.BeginGetTopics(LoadRemoteFailed, (r=>
			{
				UpdateTopics(r);
				FinishedUpdating(true);
			}));
		}

		public void UpdateTopics(IEnumerable<TopicMobile> TopicMobiles)
		{
			// Updating stays set for the whole rebuild; LoadFromCache and
			// ReloadFromCacheAndTryAgain skip rebuilding while it is set.
			Updating = true;
			// Clear must come first. It creates the collections used below and also deletes the
			// stored rows, which SaveToCache rewrites at the end.
			Clear();
			foreach (TopicMobile tm in TopicMobiles)
			{
				// For duplicate MasterIds the first topic is kept; later ones are not indexed at
				// all.
				if(!TopicMobileDict.ContainsKey(tm.MasterId))
				{
					TopicMobileDict.Add(tm.MasterId, tm);
					AddRelations(tm);

					if(tm.ValidForAllBuildings)
					{
						TopicIdsValidForAllBuildings.Add(tm.MasterId);
					}
					else
					{
						foreach(var bId in tm.ValidForBuildingIds)
						{
							if(!BuildingToValidTopics.ContainsKey(bId))
								BuildingToValidTopics[bId] = new List<int>();

							BuildingToValidTopics[bId].Add(tm.MasterId);
						}
					}
				}
			}
			SaveToCache();
			Updating = false;
		}

		private void AddRelations(TopicMobile topic)
		{
			
			// Each relation type is indexed independently, so one topic can sit in the room, asset
			// and lot indexes at once. Within one type, a topic is either global or listed per
			// key, never both.
			if(topic.HasRoomRelation)
			{
				if(topic.RelateToAllRoomTypes)
				{
					GlobalRoomTopics.Add(topic);
				}
				else
				{
					foreach(string cat in topic.RoomTypes)
					{
						if(!RoomCategoryToTopicMobileDict.ContainsKey(cat))
							RoomCategoryToTopicMobileDict[cat] = new List<TopicMobile>();

						RoomCategoryToTopicMobileDict[cat].Add(topic);
					}
				}
			}

			
			if(topic.HasAssetRelation)
			{
				if(topic.RelateToAllClassifications)
				{
					GlobalAssetTopics.Add(topic);
				}
				else
				{
					// A topic is filed under both its classification IDs and its names;
					// GetTopicsForAsset consults the ID index first and the name index only as a
					// fallback.
					foreach(int classificationMasterId in topic.ClassificationMasterIds)
					{
						if(!ClassificationIdToTopicMobileDict.ContainsKey(classificationMasterId))
							ClassificationIdToTopicMobileDict[classificationMasterId] = new List<TopicMobile>();

						ClassificationIdToTopicMobileDict[classificationMasterId].Add(topic);
					}
					foreach(string classificationName in topic.ClassificationNames)
					{
						if(!ClassificationNameToTopicMobileDict.ContainsKey(classificationName))
							ClassificationNameToTopicMobileDict[classificationName] = new List<TopicMobile>();

						ClassificationNameToTopicMobileDict[classificationName].Add(topic);
					}
				}	
			}

			if(topic.HasLotRelation)
			{
				if(topic.RelateToAllLots)
				{
					GlobalLotTopics.Add(topic);
				}
				else
				{
					foreach(var lotMasterId in topic.RelatedLotMasterIds)
					{
						if(!LotMasterIdToTopicMobileDict.ContainsKey(lotMasterId))
							LotMasterIdToTopicMobileDict[lotMasterId] = new List<TopicMobile>();

						LotMasterIdToTopicMobileDict[lotMasterId].Add(topic);
					}
				}
			}	
		}

		protected override void SaveToCache()
		{
			lock(Database)
			{
				Database.DeleteAll<TopicEntry>();
				Database.InsertAll(TopicMobileDict.Values.Select(x=> new TopicEntry{ Data = x }));
			}
		}

		protected override bool LoadFromCache()
		{
			lock(Database)
			{
				// The lock on Database is held while UpdateTopics runs; its nested locks in Clear
				// and SaveToCache re-enter on the same thread.
				var models = Database.Table<TopicEntry>().ToList().Select(x=>x.Data).ToList();
				if(!Updating)
					UpdateTopics(models);
				// Reports whether stored rows exist, even when the rebuild was skipped because
				// Updating was set.
				return models.Any();
			}
		}

		/// <summary>
		/// GetTopics calls this while its indexes are still null. It rebuilds from the stored rows
		/// and retries the lookup, or returns an empty list when nothing is stored.
		/// </summary>
		protected List<TopicMobile> ReloadFromCacheAndTryAgain(CommonQRObject qrObject)
		{
			lock(Database)
			{
				var models = Database.Table<TopicEntry>().ToList().Select(x=>x.Data).ToList();
				
				if(!Updating)
					UpdateTopics(models);

				if(models.Any())
				{
					return GetTopics(qrObject);
				}
				else
				{
					return new List<TopicMobile>();
				}
			}
		}


		/// <summary>
		/// Replaces every index with an empty collection and deletes all stored topic rows; it is
		/// also the place where these properties are first created.
		/// </summary>
		public override void Clear()
		{
			TopicIdsValidForAllBuildings = new List<int>();
			BuildingToValidTopics =new Dictionary<int, List<int>>();
			TopicMobileDict = new Dictionary<int, TopicMobile>();
			GlobalLotTopics = new List<TopicMobile>();
			GlobalRoomTopics = new List<TopicMobile>();
			GlobalAssetTopics = new List<TopicMobile>();
			RoomCategoryToTopicMobileDict = new Dictionary<string, List<TopicMobile>>();
			LotMasterIdToTopicMobileDict = new Dictionary<int, List<TopicMobile>>();
			ClassificationIdToTopicMobileDict = new Dictionary<int, List<TopicMobile>>();	
			ClassificationNameToTopicMobileDict = new Dictionary<string, List<TopicMobile>>();
			lock(Database)
			{
				Database.DeleteAll<TopicEntry>();
			}
		}

		public TopicMobile GetTopic(int topicId)
		{
			if(TopicMobileDict.ContainsKey(topicId))
				return TopicMobileDict[topicId];

			return null;
		}
		
		
		public List<TopicMobile> GetTopics(List<int> topicMasterIds)
		{
			// Missing IDs are dropped, and the result keeps the order of topicMasterIds.
			if(!topicMasterIds.Any() || TopicMobileDict == null)
				return new List<TopicMobile>();
			
			return topicMasterIds.Where(x=>TopicMobileDict.ContainsKey(x)).Select(x=> TopicMobileDict[x]).ToList();
		}

		public List<TopicMobile> GetTopics(Building building)
		{
			if(building == null)
				return new List<TopicMobile>();

			return GetTopics(building.AvailableTopicMasterIds);
		}

		public List<TopicMobile> GetTopics(Lot lot)
		{
			// Returns a copy of the lot's own topics followed by the global lot topics. When the
			// lot is null or has none, the shared GlobalLotTopics list itself is returned, so
			// callers must not modify it.
			if(lot != null && LotMasterIdToTopicMobileDict.ContainsKey(lot.MasterID))
				return LotMasterIdToTopicMobileDict[lot.MasterID].ToList().Concat(GlobalLotTopics).ToList();
			else
				return GlobalLotTopics;
		}

		public List<TopicMobile> GetTopicsForAllLots()
		{
			return GlobalLotTopics;
		}

		public List<TopicMobile> GetTopics(CommonQRObject qrObject)
		{
			if(qrObject == null)
				return new List<TopicMobile>();

			// Null indexes mean that no load has run yet.
			if(RoomCategoryToTopicMobileDict == null || ClassificationIdToTopicMobileDict == null)
			{
				return ReloadFromCacheAndTryAgain(qrObject);
			}
			
			switch(qrObject.type)
			{
				case CyvaNixObjectTypeEnum.Room:
					return GetTopicsForRoom(qrObject.BuildingMasterId, qrObject.RoomCategory);
					
				case CyvaNixObjectTypeEnum.BP_BuildingPart:
					return GetTopicsForAsset(qrObject.BuildingMasterId, qrObject.ClassificationMasterID, qrObject.ClassificationName);
					
				// Building topics come from the building's own AvailableTopicMasterIds without the
				// building validity filter; a building that BuildingCache does not know yields an
				// empty list.
				case CyvaNixObjectTypeEnum.Building:
					var building = BuildingCache.Instance.GetBuilding(qrObject.BuildingMasterId);
					if(building != null)
						return building.AvailableTopicMasterIds.Where(x=>TopicMobileDict.ContainsKey(x)).Select(x=> TopicMobileDict[x]).ToList();
					break;
			}
			
			return new List<TopicMobile>();
		}

		private List<TopicMobile> GetTopicsForAsset(int buildingId, int classificationId, string classificationName)
		{
			var validIds = new List<int>();
			// A building ID of 0 or less disables the validity filter, and every matching topic is
			// returned.
			bool skipValidIdCheck = buildingId <= 0;
			
			if(!skipValidIdCheck)
			{
				validIds = GetValidTopicsForBuilding(buildingId);
			}

			var returnList = GlobalAssetTopics == null ? new List<TopicMobile>() : GlobalAssetTopics.ToList();

			// The classification ID takes precedence: if ID 12 has an entry, the name is ignored,
			// and the name is tried only when the ID is 0 or less or unindexed. Worked example:
			// global asset topics are [1] and ID 12 maps to [4,7]; building 3 has topic 4 in its
			// own valid set plus all-building topic 1, so the result is [1,4].
			if(classificationId > 0 && ClassificationIdToTopicMobileDict.ContainsKey(classificationId))
			{
				returnList.AddRange(ClassificationIdToTopicMobileDict[classificationId]);
			}
			else if(!string.IsNullOrWhiteSpace(classificationName)  && ClassificationNameToTopicMobileDict.ContainsKey(classificationName))
			{
				returnList.AddRange(ClassificationNameToTopicMobileDict[classificationName]);
			}

			return returnList.Where(x=>skipValidIdCheck || validIds.Contains(x.MasterId)).ToList();
		}

		private List<TopicMobile> GetTopicsForRoom(int buildingId, string category)
		{
			var validIds = new List<int>();
			bool skipValidIdCheck = buildingId <= 0;
			
			if(!skipValidIdCheck)
			{
				validIds = GetValidTopicsForBuilding(buildingId);
			}

			var returnList = GlobalRoomTopics.ToList();

			// A null or empty category adds nothing; unlike the asset path, a whitespace-only
			// category is still looked up.
			if(!string.IsNullOrEmpty(category)  && RoomCategoryToTopicMobileDict.ContainsKey(category))
			{
				returnList.AddRange(RoomCategoryToTopicMobileDict[category]);
			}

			return returnList.Where(x=>skipValidIdCheck || validIds.Contains(x.MasterId)).ToList();
		}

		private List<int> GetValidTopicsForBuilding(int buildingId)
		{
			// Returns the union of the building's own topic IDs and the all-building IDs; for a
			// building with no entry, the shared TopicIdsValidForAllBuildings list is returned
			// directly.
			if(BuildingToValidTopics != null && BuildingToValidTopics.ContainsKey(buildingId))
				return BuildingToValidTopics[buildingId].Union(TopicIdsValidForAllBuildings).ToList();
			else
				return TopicIdsValidForAllBuildings;
		}

		/// <summary>
		/// Mirrors GetTopics(CommonQRObject) but does not first check for unloaded indexes.
		/// </summary>
		public List<TopicMobile> GetTopics(HelpdeskObjectInfo objectInfo)
		{
			if(objectInfo == null)
				return new List<TopicMobile>();

			switch(objectInfo.ObjectType)
			{	
				case CyvaNixObjectTypeEnum.Room:
					return GetTopicsForRoom(objectInfo.BuildingMasterId, objectInfo.RoomCategory);

				case CyvaNixObjectTypeEnum.Building:
					var building = BuildingCache.Instance.GetBuilding(objectInfo.BuildingMasterId);
					if(building != null)
						return building.AvailableTopicMasterIds.Where(x=>TopicMobileDict.ContainsKey(x)).Select(x=> TopicMobileDict[x]).ToList();
					break;

				case CyvaNixObjectTypeEnum.BP_BuildingPart:
					return GetTopicsForAsset(objectInfo.BuildingMasterId, objectInfo.ClassificationMasterID, objectInfo.ClassificationName);

				// Other object types fall back to the object's own AvailableTopicMasterIds, a path
				// the CommonQRObject overload does not have.
				default:
					return GetTopics(objectInfo.AvailableTopicMasterIds);
			}
			return new List<TopicMobile>();
		}
	}
}
