/*
 * Caches two lists of contact people, general contacts and supplier contacts, from one remote call
 * and keeps each in its own SQLite table. Queries filter the loaded lists by id lists and give an
 * empty list when nothing is loaded yet. Each loaded contact is wrapped in
 * ExtendedMobileContactPerson, which adds flags for a usable phone number and a description.
 */
using Common.Caching;
using FM.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FM.Common.Caching {
    public class ContactPersonCache : ProgramCacheBase {
        public List<ExtendedMobileContactPerson> SupplierContactPersons { get; private set; }
        public List<ExtendedMobileContactPerson> ContactPersons { get; private set; }

        public ContactPersonCache(ExtendedSQLiteConnection database) : base(database) {
            Database.CreateTable<SupplierContactPersonEntry>();
            Database.CreateTable<ContactPersonEntry>();
        }
        public override void Clear() {
            lock (Database) {
                Database.DeleteAll<SupplierContactPersonEntry>();
                Database.DeleteAll<ContactPersonEntry>();
            }
        }

        /// <summary>
        /// Always reports success, even when both tables are empty, so an empty cache counts as
        /// loaded.
        /// </summary>
        protected override bool LoadFromCache() {
            lock (Database) {
                SupplierContactPersons = Database.Table<SupplierContactPersonEntry>().ToList().Select(x => x.Data).ToList();
                ContactPersons = Database.Table<ContactPersonEntry>().ToList().Select(x => x.Data).ToList();
            }
            return true;
        }

        protected override void LoadRemoteData() {
            WS.S.BeginGetContactPersons(LoadRemoteFailed, OnContactPersonsLoaded);
        }

        /// <summary>
        /// Old rows of both tables are removed first, then both lists are inserted under a second
        /// lock.
        /// </summary>
        protected override void SaveToCache() {
            DeleteAll();
            lock (Database) {
                Database.InsertAll(SupplierContactPersons.Select(x => new SupplierContactPersonEntry { Data = x }), true);
                Database.InsertAll(ContactPersons.Select(x => new ContactPersonEntry { Data = x }), true);
            }
        }

        void DeleteAll() {
            lock (Database) {
                Database.DeleteAll<SupplierContactPersonEntry>();
                Database.DeleteAll<ContactPersonEntry>();
            }
        }

        /// <summary>
        /// Contacts match on their own MasterID; the supplier query below matches on
        /// CompanyMasterID instead, so that list holds company ids.
        /// </summary>
        public List<ExtendedMobileContactPerson> GetContactPersonsForBuilding(List<int> list) {
            return ContactPersons?.Where(x => list.Contains(x.MasterID)).ToList() ?? new List<ExtendedMobileContactPerson>();
        }

        public List<ExtendedMobileContactPerson> GetSupplierContactPersonsForBuilding(List<int> list) {
            return SupplierContactPersons?.Where(x => list.Contains(x.CompanyMasterID)).ToList() ?? new List<ExtendedMobileContactPerson>();
        }

        void OnContactPersonsLoaded(MobileContactPersons r) {
            SupplierContactPersons = r.SupplierContactPersons.Select(x => new ExtendedMobileContactPerson(x)).ToList();
            ContactPersons = r.ContactPersons.Select(x => new ExtendedMobileContactPerson(x)).ToList();
            FinishedUpdating(true);
        }
    }

    public class ExtendedMobileContactPerson : MobileContactPerson{
        public ExtendedMobileContactPerson() {
        }

        /// <summary>
        /// A number counts as usable only if, after removing plus signs, spaces and slashes, the
        /// rest parses as a long; for example "+47 22/33 44" becomes "472233 44" without the space,
        /// i.e. "47223344", which is true, while a dash or a number of more than nineteen digits
        /// gives false, and a null number leaves it false.
        /// </summary>
        public ExtendedMobileContactPerson(MobileContactPerson contact) {
            if(contact.PhoneNumber != null) {
                var res = contact.PhoneNumber.Replace("+", "").Replace(" ", "").Replace("/", "");
                long l;
                HasPhoneNumber = long.TryParse(res, out l);
            }
            MasterID = contact.MasterID;
            Company = contact.Company;
            Description = contact.Description;
            Title = contact.Title;
            CompanyMasterID = contact.CompanyMasterID;
            SectionMasterID = contact.SectionMasterID;
            ContactType = contact.ContactType;
            Name = contact.Name;
            Email = contact.Email;
            PhoneNumber = contact.PhoneNumber;
            HasDescription = !string.IsNullOrEmpty(contact.Description);
        }
        public bool HasPhoneNumber { get; set; }
        public bool HasDescription { get; set; }
        /// <summary>
        /// Prefers Title, falls back to Description, and gives an empty string when both are empty.
        /// </summary>
        public string Details
        {
            get
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    return Title;
                }
                if (!string.IsNullOrEmpty(Description))
                {
                    return Description;
                }
                return "";
            }
        }
    }

    class SupplierContactPersonEntry : CacheEntry<ExtendedMobileContactPerson> { }
    class ContactPersonEntry : CacheEntry<ExtendedMobileContactPerson> { }
}
