/*
 * Caches one preventive-maintenance report, with its work order and ticket, per pair of object
 * type and master ID. Changing either key clears the loaded objects. LoadRemoteData asks the
 * server to prepare the report before fetching it. SaveToCache and LoadFromCache write and read
 * the row for the current pair.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using FM.Service;
using System;

namespace FM.PreventiveMaintenance.Caching
{
    public class PMReportCache : ProgramCacheBase
    {
        public CyvaNixObjectTypeEnum ObjectType
        {
            get => objectType;
            // Setting ObjectType always clears the loaded objects and calls Reset, even when the
            // value is unchanged.
            set
            {
                objectType = value;
                Report = null;
                WorkOrderMobile = null;
                TicketMobile = null;
                Reset();
            }
        }

        public int MasterID
        {
            get => masterID;
            // Clears only when the ID actually changes and, unlike ObjectType, does not call
            // Reset.
            set
            {
                if (value != masterID)
                {
                    masterID = value;
                    Report = null;
                    WorkOrderMobile = null;
                    TicketMobile = null;
                }
            }
        }

        public ViewReport Report { get; private set; }
        public WorkOrderMobile WorkOrderMobile { get; private set; }
        public TicketMobile TicketMobile { get; private set; }

        private CyvaNixObjectTypeEnum objectType;
        private int masterID;

        public PMReportCache(ExtendedSQLiteConnection database)
            : base(database)
        {
            Database.CreateTable<ReportEntry>();
        }

        /// <summary>
        /// Being async void, this cannot be awaited; exceptions are caught here and completion is
        /// signalled only through FinishedUpdating or LoadRemoteFailed.
        /// </summary>
        protected override async void LoadRemoteData()
        {
            try
            {
                Updating = true;

                // The report is fetched only after preparation reports true; false is turned into
                // an InvalidOperationException passed to LoadRemoteFailed.
                if (await WS.S.PrepareReportAsync(MasterID, ObjectType))
                {
                    var response = await WS.S.GetPMReportAsync(ObjectType, MasterID);
                    Report = response.Report;
                    WorkOrderMobile = response.WorkOrderMobile;
                    TicketMobile = response.TicketMobile;

                    FinishedUpdating(true);
                }
                else
                {
                    LoadRemoteFailed(new InvalidOperationException("Report preparation is not available."), null);
                }
            }
            catch (Exception e)
            {
                LoadRemoteFailed(e, null);
            }
        }

        protected override void SaveToCache()
        {
            SaveReport(ObjectType, MasterID, Report, WorkOrderMobile, TicketMobile);
        }

        /// <summary>
        /// Returns false when no row exists for the current ObjectType and MasterID, leaving the
        /// loaded objects as they were.
        /// </summary>
        protected override bool LoadFromCache()
        {
            var entry = GetEntry();

            if (entry != null)
            {
                Report = entry.Data.Report;
                WorkOrderMobile = entry.Data.WorkOrder;
                TicketMobile = entry.Data.HelpDesk;
                return true;
            }

            return false;
        }

        public override void Clear()
        {
            lock (Database)
            {
                Database.DeleteAll<ReportEntry>();
            }
        }

        public void SaveReport(CyvaNixObjectTypeEnum objectType, int masterID, ViewReport report, WorkOrderMobile workOrder, TicketMobile helpDesk)
        {
            lock (Database)
            {
                // Deleting any row with the same key before inserting keeps at most one row per
                // pair; for MasterID 42 and a given type, a second save replaces the first.
                Database.Table<ReportEntry>().Delete(x => x.MasterID == masterID && x.ObjectType == (int)objectType);
                Database.Insert(new ReportEntry { MasterID = masterID, ObjectType = (int)objectType, Data = new ReportData { Report = report, WorkOrder = workOrder, HelpDesk = helpDesk } });
            }
        }

        private ReportEntry GetEntry()
        {
            lock (Database)
            {
                return Database.Table<ReportEntry>().FirstOrDefault(x => x.MasterID == MasterID && x.ObjectType == (int)ObjectType);
            }
        }
    }

    /// <summary>
    /// Bundles the three objects so they are stored together in one entry's Data.
    /// </summary>
    class ReportData
    {
        public ViewReport Report { get; set; }
        public WorkOrderMobile WorkOrder { get; set; }
        public TicketMobile HelpDesk { get; set; }
    }

    class ReportEntry : CacheEntry<ReportData>
    {
        /// <summary>
        /// Stores the enum as its int value; queries compare against the same cast.
        /// </summary>
        public int ObjectType { get; set; }
        public int MasterID { get; set; }
    }
}
