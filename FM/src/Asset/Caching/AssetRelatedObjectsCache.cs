/*
 * Caches the work orders tied to one asset: history, upcoming, recurring and service agreements.
 * RelatedAssetMasterId selects the asset. LoadFromCache reads that asset's folder row from the
 * local table, and SaveToCache writes it back. LoadRemoteData requests the same folder and hands
 * it to ApplyRelatedObjects. Every table access locks on the connection object, which other caches
 * built on the same connection also lock.
 */
using System.Linq;
using Common;
using Common.Caching;
using FM.Service;
using static FM.Service.WS;
using System.Collections.Generic;

namespace FM.Asset.Caching
{                         
    public class AssetRelatedObjectsCache : ProgramCacheBase
    {

        #region public Properties

        private int relatedAssetMasterId;

        /// <summary>
        /// Assigning an id, even the same one again, sets all four lists to null before calling
        /// Reset. No list from the previous asset stays visible, and the lists stay null until a
        /// cache or remote load fills them.
        /// </summary>
        public int RelatedAssetMasterId { 
            get => relatedAssetMasterId;
            set
            {
                relatedAssetMasterId = value;
                WorkOrdersHistory = null;
                WorkOrdersUpcoming = null;
                RecurringWorkOrders = null;
                ServiceAgreements = null;
                Reset();
            }
        }
        
        public List<WorkOrderListItem> WorkOrdersHistory { get; private set; }

        public List<WorkOrderListItem> WorkOrdersUpcoming { get; private set; }
        public List<WorkOrderListItem> RecurringWorkOrders { get; private set; }
        public List<WorkOrderListItem> ServiceAgreements { get; private set; }
        #endregion


        #region class-AssetRelatedObjectsEntry

        /// <summary>
        /// Table row for one asset. The base entry's Data holds the four lists, and AssetMasterID
        /// is the key that GetEntry and SaveToCache match on.
        /// </summary>
        class AssetRelatedObjectsEntry : CacheEntry<AssetRelatedObjectsFolder>
        {
            public int AssetMasterID { get; set; }
        }
        #endregion
        public AssetRelatedObjectsCache(ExtendedSQLiteConnection database) : base(database)
        {
            Database.CreateTable<AssetRelatedObjectsEntry>();
        }

        protected override void LoadRemoteData()
        {
                // The asset id is read when the request starts. A failure goes to LoadRemoteFailed
                // and a result goes to ApplyRelatedObjects.
                S.BeginGetRelatedObjectsForAsset(
                    this.relatedAssetMasterId,
                    LoadRemoteFailed,
                    r => { ApplyRelatedObjects(r);  });
        }    

        protected override void SaveToCache()
        {
            lock (Database)
            {
                // Deleting the asset's old row before inserting keeps a single row per
                // AssetMasterID, so GetEntry's FirstOrDefault sees the latest save.
                Database.Table<AssetRelatedObjectsEntry>().Delete(x => x.AssetMasterID == RelatedAssetMasterId);
                Database.Insert(new AssetRelatedObjectsEntry {
                    Data = new AssetRelatedObjectsFolder() { 
                        HistoryWorkOrders = WorkOrdersHistory,
                        UpcomingWorkOrders = WorkOrdersUpcoming,
                        RecurringWorkOrders = RecurringWorkOrders,
                        ServiceAgreements = ServiceAgreements
                    },
                    AssetMasterID = relatedAssetMasterId
                }); 
            }
        }

        public override void Clear()
        {
            lock (Database)
            {
                // Deletes the rows of every asset, not only the current RelatedAssetMasterId.
                Database.DeleteAll<AssetRelatedObjectsEntry>();
            }
        }

        protected override bool LoadFromCache()
        {
            var cacheItem = GetEntry();
            // Any found row counts as a hit, even when its lists are empty or null.
            if (cacheItem != null)
            {
                WorkOrdersHistory = cacheItem.Data.HistoryWorkOrders;
                WorkOrdersUpcoming = cacheItem.Data.UpcomingWorkOrders;
                RecurringWorkOrders = cacheItem.Data.RecurringWorkOrders;
                ServiceAgreements = cacheItem.Data.ServiceAgreements;
                return true;
            }
            return false;
        }

        AssetRelatedObjectsEntry GetEntry()
        {
            lock (Database)
            {
                return Database.Table<AssetRelatedObjectsEntry>().Where(o => o.AssetMasterID == RelatedAssetMasterId).FirstOrDefault();
            }
        }

        void ApplyRelatedObjects(AssetRelatedObjectsFolder r)
        {
            // The lists are set before FinishedUpdating(true), so they are already in place when
            // the update is reported.
            WorkOrdersHistory = r.HistoryWorkOrders;
            WorkOrdersUpcoming = r.UpcomingWorkOrders;
            RecurringWorkOrders = r.RecurringWorkOrders;
            ServiceAgreements = r.ServiceAgreements;
            FinishedUpdating(true);
        }
    }
}
