/*
 * Caches the organisation structure in SQLite tables and mirrors it in public list properties.
 * LoadRemoteData fills every list from one GetOrganisationStructure call, LoadFromCache fills them
 * from the tables, and SaveToCache replaces the table contents with the current lists. These
 * protected overrides are hooks of ProgramCacheBase. Every table access locks the shared
 * connection object, so it cannot interleave with other code that locks the same connection.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Utilities;
using FM.Database;
using FM.Service;
using Language = Common.Utilities.Language;

namespace FM.PreventiveMaintenance.Caching
{
    public class OrganisationCache : ProgramCacheBase
    {
        /// <summary>
        /// Each list stays null until one of the loads has run; SaveToCache and FindCurrentUser
        /// dereference them without a null check on Sections.
        /// </summary>
        public List<Section> Sections { get; private set; }
        public List<SectionUser> SectionUsers { get; private set; }
        public List<RPC_Company> ExternalExecutors { get; private set; }
        public List<RPC_ServiceAgreement> ServiceContracts { get; private set; }
        public List<RPC_Account> Accounts { get; private set; }
        public List<RPC_Project> Projects { get; private set; }
        public List<string> Priorities { get; private set; }
        public List<string> WorkOrderTypes { get; private set; }
        public List<CompanyUserMobile> OwnCompanyEmployees { get; private set; }


        /// <summary>
        /// One table is created per entry type, so the later Table, DeleteAll and InsertAll calls
        /// have a table to work on.
        /// </summary>
        public OrganisationCache(ExtendedSQLiteConnection database) : base(database)
        {
            Database.CreateTable<SectionEntry>();
            Database.CreateTable<SectionUserEntry>();
            Database.CreateTable<ExternalExecutorEntry>();
            Database.CreateTable<ServiceAgreementEntry>();
            Database.CreateTable<RPC_AccountEntry>();
            Database.CreateTable<RPC_ProjectEntry>();
            Database.CreateTable<PriorityEntry>();
            Database.CreateTable<WorkOrderTypeEntry>();
            Database.CreateTable<CompanyUserMobileEntry>();
        }

        public override void Clear()
        {
            lock (Database)
            {
                Database.DeleteAll<SectionEntry>();
                Database.DeleteAll<SectionUserEntry>();
                Database.DeleteAll<ExternalExecutorEntry>();
                Database.DeleteAll<ServiceAgreementEntry>();
                Database.DeleteAll<RPC_AccountEntry>();
                Database.DeleteAll<RPC_ProjectEntry>();
                Database.DeleteAll<PriorityEntry>();
                Database.DeleteAll<WorkOrderTypeEntry>();
                Database.DeleteAll<CompanyUserMobileEntry>();
            }
        }

        protected override bool LoadFromCache()
        {
            lock (Database)
            {
                // The first ToList runs the query while the lock is held; the Select that unwraps
                // Data then works in memory.
                Sections = Database.Table<SectionEntry>().ToList().Select(x => x.Data).ToList();
                SectionUsers = Database.Table<SectionUserEntry>().ToList().Select(x => x.Data).ToList();
                ExternalExecutors = Database.Table<ExternalExecutorEntry>().ToList().Select(x => x.Data).ToList();
                ServiceContracts = Database.Table<ServiceAgreementEntry>().ToList().Select(x => x.Data).ToList();
                Accounts = Database.Table<RPC_AccountEntry>().ToList().Select(x => x.Data).ToList();
                Projects = Database.Table<RPC_ProjectEntry>().ToList().Select(x => x.Data).ToList();
                // Priority and work-order type rows hold a bare string in Value rather than a
                // serialized Data object.
                Priorities = Database.Table<PriorityEntry>().ToList().Select(x => x.Value).ToList();
                WorkOrderTypes = Database.Table<WorkOrderTypeEntry>().ToList().Select(x => x.Value).ToList();
                OwnCompanyEmployees = Database.Table<CompanyUserMobileEntry>().ToList().Select(x => x.Data).ToList();
            }

            // Returns true even when every table is empty; the lists are then empty, not null.
            return true;
        }

        protected override void LoadRemoteData()
        {
            // LoadRemoteFailed is passed straight through as the error callback. On success all
            // nine lists are replaced by the response's lists before the update is reported
            // finished.
            WS.S.BeginGetOrganisationStructure(LoadRemoteFailed, r =>
            {
                Sections = r.Sections;
                SectionUsers = r.Users;
                ExternalExecutors = r.Companies;
                ServiceContracts = r.ServiceContracts;
                Accounts = r.Accounts;
                Projects = r.Projects;
                Priorities = r.Priorities;
                WorkOrderTypes = r.WorkOrderTypes;
                OwnCompanyEmployees = r.OwnCompanyEmployees;
                // The response also carries a language file, which is saved under the fixed
                // culture name da-dk.
                Language.SaveLanguageFile("da-dk", r.Language);
                FinishedUpdating(true);
            });
        }

        protected override void SaveToCache()
        {
            // Tables are emptied first, so after the inserts they hold exactly the current lists
            // and no rows left over from an earlier save.
            DeleteAll();

            lock (Database)
            {
                // If any list is still null because no load has run, Select throws here and the
                // inserts after it are skipped.
                Database.InsertAll(Sections.Select(section => new SectionEntry { Data = section }), true);

                Database.InsertAll(SectionUsers.Select(use => new SectionUserEntry { Data = use }), true);

                Database.InsertAll(ExternalExecutors.Select(company => new ExternalExecutorEntry { Data = company }), true);

                Database.InsertAll(ServiceContracts.Select(company => new ServiceAgreementEntry { Data = company }), true);

                Database.InsertAll(Accounts.Select(company => new RPC_AccountEntry { Data = company }), true);

                Database.InsertAll(Projects.Select(company => new RPC_ProjectEntry { Data = company }), true);

                Database.InsertAll(Priorities.Select(priority => new PriorityEntry { Value = priority }), true);

                Database.InsertAll(WorkOrderTypes.Select(workOrderType => new WorkOrderTypeEntry { Value = workOrderType }), true);

                Database.InsertAll(OwnCompanyEmployees.Select(company => new CompanyUserMobileEntry { Data = company }), true);
            }
        }

        /// <summary>
        /// Empties the same nine tables as Clear, under the same lock.
        /// </summary>
        private void DeleteAll()
        {
            lock (Database)
            {
                Database.DeleteAll<SectionEntry>();
                Database.DeleteAll<SectionUserEntry>();
                Database.DeleteAll<ExternalExecutorEntry>();
                Database.DeleteAll<ServiceAgreementEntry>();
                Database.DeleteAll<RPC_AccountEntry>();
                Database.DeleteAll<RPC_ProjectEntry>();
                Database.DeleteAll<PriorityEntry>();
                Database.DeleteAll<WorkOrderTypeEntry>();
                Database.DeleteAll<CompanyUserMobileEntry>();
            }
        }

        /// <summary>
        /// Finds the first section user whose SectionID is a MasterID of one of the cached Sections
        /// and whose email matches the logged-in user's email, ignoring case via ToLower. For
        /// example, with sections 3 and 7 and logged-in email "a@x", a user with SectionID 7 and
        /// email "A@x" matches. Returns null when no user matches or SectionUsers is null.
        /// </summary>
        public SectionUser FindCurrentUser()
        {
            // This is a deferred query, so Sections is enumerated again for each user tested.
            var activeSectionMasterIDs = Sections.Select(s => s.MasterID);
            return SectionUsers?.FirstOrDefault(x => activeSectionMasterIDs.Contains(x.SectionID) && x.Email.ToLower() == global::Common.Models.UserData.Email.ToLower());
        }
    }

    /// <summary>
    /// Each entry type gets its own table, and its CacheEntry base holds the cached object in Data.
    /// </summary>
    class SectionEntry : CacheEntry<Section>
    {
        public SectionEntry() { }
    }

    class SectionUserEntry : CacheEntry<SectionUser>
    {
        public SectionUserEntry() { }
    }

    class ExternalExecutorEntry : CacheEntry<RPC_Company>
    {
        public ExternalExecutorEntry() { }
    }

    class ServiceAgreementEntry : CacheEntry<RPC_ServiceAgreement>
    {
        public ServiceAgreementEntry() { }
    }

    class RPC_AccountEntry : CacheEntry<RPC_Account>
    {
        public RPC_AccountEntry() { }
    }

    class RPC_ProjectEntry : CacheEntry<RPC_Project>
    {
        public RPC_ProjectEntry() { }
    }

    /// <summary>
    /// Priority and work-order type entries do not derive from CacheEntry; each row is just the
    /// string.
    /// </summary>
    class PriorityEntry
    {
        public string Value { get; set; }
    }

    class WorkOrderTypeEntry
    {
        public string Value { get; set; }
    }

    class CompanyUserMobileEntry : CacheEntry<CompanyUserMobile>
    {
        public CompanyUserMobileEntry() { }
    }
}
