/*
 * Caches one building report and its building for the currently selected MasterID, fetching it
 * remotely and keeping one row per MasterID in SQLite. Setting MasterID picks which report is
 * loaded, read and saved, so it must be set before a load. Saved reports of other ids stay in the
 * table until Clear.
 */
using System.Linq;
using Common.Caching;
using FM.Service;

namespace FM.Common.Caching
{
    public class BuildingReportCache : ProgramCacheBase
    {
        int masterID;
        public int MasterID
        {
            get { return masterID; }
            // A new id drops the old Report and Building so stale data is not shown for it; Reset
            // is called even when the id is unchanged.
            set
            {
                if (value != masterID)
                {
                    masterID = value;
                    Report = null;
                    Building = null;
                }
                Reset();
            }
        }

        public ViewReport Report { get; private set; }
        public Building Building { get; private set; }

        public BuildingReportCache(ExtendedSQLiteConnection database) : base(database)
        {
            Database.CreateTable<BuildingReportEntry>();
        }

        protected override void LoadRemoteData()
        {
            // Unlike the other caches, this one marks itself as updating before the remote call
            // starts.
            Updating = true;
            WS.S.BeginGetBuildingReport(MasterID, LoadRemoteFailed, OnReportLoaded);
        }

        protected override void SaveToCache()
        {
            SaveReport(MasterID, Report, Building);
        }

        protected override bool LoadFromCache()
        {
            // With no row for the current MasterID nothing is assigned, so Report and Building
            // stay as they were, which is null just after the id changed.
            var entry = GetEntry();
            if (entry != null)
            {
                Report = entry.Data.Report;
                Building = entry.Data.Building;
                return true;
            }
            return false;
        }

        public override void Clear()
        {
            lock (Database)
            {
                Database.DeleteAll<BuildingReportEntry>();
            }
        }

        /// <summary>
        /// Works as an upsert keyed by masterID: an existing row has its Data changed in place and
        /// ResetSerialized is called before the update, otherwise a new row is inserted.
        /// </summary>
        public void SaveReport(int masterID, ViewReport report, Building building)
        {
            lock (Database)
            {
                var entry = Database.Table<BuildingReportEntry>().FirstOrDefault(x => x.MasterID == masterID);
                if (entry != null)
                {
                    entry.Data.Report = report;
                    entry.Data.Building = building;
                    entry.ResetSerialized();
                    Database.Update(entry);
                }
                else
                {
                    entry = new BuildingReportEntry
                    {
                        MasterID = masterID,
                        Data = new BuildingReportData
                        {
                            Report = report,
                            Building = building
                        }
                    };
                    Database.Insert(entry);
                }
            }
        }

        BuildingReportEntry GetEntry()
        {
            lock (Database)
            {
                return Database.Table<BuildingReportEntry>().FirstOrDefault(x => x.MasterID == MasterID);
            }
        }

        void OnReportLoaded(BuildingReport r) {
            Report = r.Report;
            Building = new Building(r.Building);
            FinishedUpdating(true);
        }
    }

    class BuildingReportData
    {
        public ViewReport Report { get; set; }
        public Building Building { get; set; }
    }

    class BuildingReportEntry : CacheEntry<BuildingReportData>
    {
        public int ObjectType { get; set; }
        public int MasterID { get; set; }
    }
}
