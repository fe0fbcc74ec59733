/*
 * Builds the pick list for one kind of organisation object (section, user, external executor,
 * service agreement, account or project) from the shared organisation cache. The list is rebuilt
 * by SetData when the view model is constructed and each time the cache raises CacheChanged.
 * SetData marks the entry matching the preselected ID and, for most kinds, adds a leading "none"
 * entry with MasterID 0. OrganisationItem is the row model, and its From overloads map each cached
 * entity type to a name, a detail line and a checked flag. GetObjectFromOrganisationItem turns a
 * chosen row back into the cached entity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Extensions;
using Common.ViewModels;
using FM.Common.Caching;
using FM.PreventiveMaintenance.Caching;
using FM.Service;
using Xamarin.Forms;
using L = Common.Utilities.L;
using DaluxUtil = Common.Utilities.CalbedexUtil;

namespace FM.Common.ViewModels
{
    public class SelectOrganizationViewModel : ViewModelSearchable<OrganisationItem>
    {
        /// <summary>
        /// Fixed by the constructor; every switch in the class branches on it to pick the source
        /// collection, title and lookup.
        /// </summary>
        private OrganisationObjectType type;
        
        private ICommand _UpdateCommand;
        public ICommand UpdateCommand
        {
            get => _UpdateCommand;
            private set
            {
                if (Equals(_UpdateCommand, value))
                {
                    return;
                }

                _UpdateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }

        /// <summary>
        /// Read through UserCache on every access, so each use sees the cache's current
        /// OrganisationCache property.
        /// </summary>
        OrganisationCache Cache => UserCache.Instance.OrganisationCache;
        private readonly int selectedMasterID;
        private readonly int selectedSectionMasterID;
        private readonly int selectedServiceAgreementMasterID;
        private readonly int selectedBuildingMasterID;

        public SelectOrganizationViewModel(OrganisationObjectType type, int selectedMasterID, int selectedSectionMasterID, int selectedServiceAgreementMasterID,
            int selectedBuildingMasterID)
        {
            // The handler stays attached until DisposeViewModel detaches it, so the owner must
            // call DisposeViewModel to stop cache changes from rebuilding this list.
            Cache.CacheChanged += Cache_CacheChanged;
            this.type = type;
            this.selectedMasterID = selectedMasterID;
            this.selectedSectionMasterID = selectedSectionMasterID;
            this.selectedServiceAgreementMasterID = selectedServiceAgreementMasterID;
            this.selectedBuildingMasterID = selectedBuildingMasterID;

            // With no section chosen, users are shown grouped by section (see SetSectionUserData),
            // so the grouped display is switched on here.
            if (type == OrganisationObjectType.SectionUser && selectedSectionMasterID == 0)
            {
                GroupItems = true;
            }

            // Only asks the cache to update; the list is rebuilt by Cache_CacheChanged when the
            // cache raises CacheChanged.
            UpdateCommand = new Command(() =>
            {
                UserCache.Instance.OrganisationCache.Update(false, true);
            });
            {
                PageTitle = GetTitle();
                SetData();
            }
        }
        
        public override void DisposeViewModel()
        {
            Cache.CacheChanged -= Cache_CacheChanged;
        }

        private void Cache_CacheChanged(object sender, object e)
        {
            SetData();
        }

        private string GetTitle()
        {
            switch (type)
            {
                case OrganisationObjectType.Section:
                    return L.T("Select section");
                case OrganisationObjectType.SectionUser:
                    return L.T("Select user");
                case OrganisationObjectType.ExternalExecutor:
                    return L.T("Select external executor");
                case OrganisationObjectType.ServiceAgreement:
                    return L.T("Select service agreement");
                case OrganisationObjectType.Account:
                    return L.T("Select account");
                case OrganisationObjectType.Project:
                    return L.T("Select project");
                default:
                    return "";
            }
        }

        private void SetData()
        {
            // Clears any no-data message from an earlier rebuild, so a message shows only if this
            // pass sets it again.
            NoDataDetail = null;
            NoData = false;
            switch (type)
            {
                case OrganisationObjectType.Section:
                    UngroupedItems = new ObservableCollection<OrganisationItem>(Cache.Sections.Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID)));
                    break;
                case OrganisationObjectType.SectionUser:
                    SetSectionUserData();
                    break;
                case OrganisationObjectType.ExternalExecutor:
                    // A matching service agreement in the cache restricts the choice to that
                    // agreement's own company; with none found, the region-based list below is
                    // used.
                    RPC_ServiceAgreement serviceAgreement = Cache.ServiceContracts.FirstOrDefault(x => x.MasterID == selectedServiceAgreementMasterID);
                    if (serviceAgreement != null)
                    {
                        // Service agreement is specified, do not select from the building's related companies
                        UngroupedItems = new ObservableCollection<OrganisationItem>(
                                Cache.ExternalExecutors.Where(x => x.MasterID == serviceAgreement.CompanyMasterID)
                                    .Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID)));
                        if (!UngroupedItems.Any())
                        {
                            NoData = true;
                            NoDataText = L.T("No access");
                            NoDataDetail = L.T("The company for the service agreement does not have mobile access");
                        }
                    }
                    else
                    {
                        var executorList = Cache.ExternalExecutors;
                        // Keeps executors sharing at least one region with the building, plus
                        // those with no regions at all. Example: building regions {3,5} keeps
                        // {5,9} and {}, and drops {7}.
                        if (selectedBuildingMasterID > 0)
                        {
                            var building = BuildingCache.Instance.GetBuilding(selectedBuildingMasterID);
                            var regionForBuilding = building.RelatedRegionIDs;
                            executorList = executorList.Where(c => c.RelatedRegionIDs.Count == 0 || c.RelatedRegionIDs.Intersect(regionForBuilding).Any()).ToList();
                        }
                        
                        var listOfCompanies =
                            from item in executorList.Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID))
                            orderby item.Name
                            select item;

                        UngroupedItems = new ObservableCollection<OrganisationItem>(listOfCompanies);
                    }
                    // The "none" row is inserted after sorting, so it stays first, and it is
                    // checked when no executor was preselected (ID 0).
                    UngroupedItems.Insert(0, new OrganisationItem { MasterID = 0, Name = L.T("No external executor"), Checked = selectedMasterID == 0 });
                    break;
                case OrganisationObjectType.ServiceAgreement:
                    // Only agreements of the preselected section are offered; with section ID 0
                    // only agreements whose SectionMasterID is 0 match.
                    UngroupedItems = new ObservableCollection<OrganisationItem>(Cache.ServiceContracts.Where(s => s.SectionMasterID == selectedSectionMasterID).Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID)));
                    UngroupedItems.Insert(0, new OrganisationItem { MasterID = 0, Name = L.T("No service agreement"), Checked = selectedMasterID == 0 });
                    break;
                case OrganisationObjectType.Account:
                    UngroupedItems = new ObservableCollection<OrganisationItem>(Cache.Accounts.Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID)));
                    UngroupedItems.Insert(0, new OrganisationItem { MasterID = 0, Name = L.T("No account"), Checked = selectedMasterID == 0 });
                    break;
                case OrganisationObjectType.Project:
                    // A building that is not found yields an empty region list, so no project
                    // matches and the no-projects message is shown. Unlike the other kinds,
                    // projects get no "none" row.
                    var selectedBuilding = BuildingCache.Instance.GetBuilding(selectedBuildingMasterID);
                    // Only select projects that are related to the same building:    
                    var relatedRegionIDs = selectedBuilding?.RelatedRegionIDs ?? new List<int>();
                    // Projects whose RelatedRegionIDs is null are left out, because the
                    // null-conditional result is not true.
                    var list = Cache.Projects?.Where(p => p.RelatedRegionIDs?.Any(r => relatedRegionIDs.Contains(r)) == true)
                        ?? new List<RPC_Project>();
                    if (!list.Any())
                    {
                        NoData = true;
                        NoDataText = L.T("No projects");
                        NoDataDetail = L.T("The selected building is not related to any projects.");
                    }
                    else
                    {
                        UngroupedItems = new ObservableCollection<OrganisationItem>(list.Select(x => OrganisationItem.From(x, x.MasterID == selectedMasterID)).ToList());
                    }
                    break;
            }

            // Runs the base-class search with an empty string after the collections have been
            // replaced.
            PerformSearch("");
            SetStatusChanged();
        }

        private void SetSectionUserData()
        {
            // Section ID 0 means no section is chosen, so users of every section are listed in
            // groups.
            if(selectedSectionMasterID == 0)
            {
                Items = GetUsersGroupedBySection();
                return;
            }

            var items = Cache.SectionUsers
                .Where(x => x.SectionID == selectedSectionMasterID)
                .Select(x => OrganisationItem.From(x,
                    x.MasterID == selectedMasterID && x.SectionID == selectedSectionMasterID));

            Items = new ObservableCollection<OrganisationItem>(items);

            if (!items.Any())
            {
                NoData = true;
                NoDataText = L.T("The section has no users");
            }
        }

        private ObservableCollection<ItemGroup> GetUsersGroupedBySection()
        {
            var groupList = new List<ItemGroup>();
            // One group per SectionID. A section missing from the cache gives the group a null
            // name, and rows are never checked in this grouped view.
            foreach (IGrouping<int, SectionUser> keyValue in Cache.SectionUsers.GroupBy(x => x.SectionID))
            {
                int sectionID = keyValue.Key;
                Section section = Cache.Sections.FirstOrDefault(x => x.MasterID == sectionID);

                var group = new ItemGroup()
                {
                    Name = section?.Name,
                };

                foreach (SectionUser s in keyValue)
                {
                    group.Add(OrganisationItem.From(s, false));
                }

                groupList.Add(group);
            }

            return new ObservableCollection<ItemGroup>(groupList);
        }

        public object GetObjectFromOrganisationItem(OrganisationItem item)
        {
            switch (type)
            {
                case OrganisationObjectType.Section:
                    return Cache.Sections.FirstOrDefault(x => x.MasterID == item.MasterID);
                case OrganisationObjectType.SectionUser:
                    // Users are matched on both IDs because From(SectionUser) copies the user's
                    // section into SectionMasterID.
                    return Cache.SectionUsers.FirstOrDefault(x => x.MasterID == item.MasterID && x.SectionID == item.SectionMasterID);
                case OrganisationObjectType.ExternalExecutor:
                    return Cache.ExternalExecutors.FirstOrDefault(x => x.MasterID == item.MasterID);
                case OrganisationObjectType.ServiceAgreement:
                    return Cache.ServiceContracts.FirstOrDefault(x => x.MasterID == item.MasterID);
                case OrganisationObjectType.Account:
                    return Cache.Accounts.FirstOrDefault(x => x.MasterID == item.MasterID);
                case OrganisationObjectType.Project:
                    return Cache.Projects.FirstOrDefault(x => x.MasterID == item.MasterID);
                default:
                    return null;
            }
        }

        protected override bool IncludeItem(string searchString, OrganisationItem item)
        {
            // Rows with MasterID 0 are the "none" entries; they are hidden while a non-empty
            // search string is entered.
            if (!string.IsNullOrEmpty(searchString) && item.MasterID == 0)
            {
                return false;
            }
            // The search string is matched against both the name and the detail line.
            return DaluxUtil.ContainsWords(searchString, item.Name, item.Detail);
        }

        protected override string GetOrderByString(OrganisationItem item)
        {
            return item.Name;
        }
    }

    public class OrganisationItem
    {
        public int MasterID { get; set; }
        public int SectionMasterID { get; set; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public bool Checked { get; set; }
        public bool HasAnyAccess { get; set; }
        /// <summary>
        /// A checked row shows a checkmark accessory and any other row a disclosure indicator.
        /// </summary>
        public AccessoryType Accessory => Checked ? AccessoryType.CheckmarkDetail : AccessoryType.DisclosureIndicator;

        public static OrganisationItem From(Section section, bool @checked)
        {
            return new OrganisationItem { MasterID = section.MasterID, Name = section.Name, Detail = section.Description, Checked = @checked };
        }

        public static OrganisationItem From(SectionUser user, bool @checked)
        {
            return new OrganisationItem { MasterID = user.MasterID, SectionMasterID = user.SectionID, Name = user.Name, Detail = user.Email, Checked = @checked };
        }

        public static OrganisationItem From(RPC_Company ex, bool @checked)
        {
            return new OrganisationItem
            {
                MasterID = ex.MasterID,
                Name = ex.Name + (!string.IsNullOrEmpty(ex.CVR) ? " (" + ex.CVR + ")" : ""),
                Detail = TrimStrings(ex.Disclipine, ex.Description),
                Checked = @checked,
                HasAnyAccess = ex.HasAnyAccess
            };
        }

        /// <summary>
        /// Joins two optional strings with " - " and skips empty ones: ("A","B") gives "A - B",
        /// ("A",null) gives "A", (null,"B") gives "B", and two empty values give "".
        /// </summary>
        public static string TrimStrings(string s1, string s2)
        {
            if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
            {
                return s1 + " - " + s2;
            }
            if (!string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                return s1;
            }
            if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
            {
                return s2;
            }
            return "";
        }

        public static OrganisationItem From(RPC_ServiceAgreement sa, bool @checked)
        {
            return new OrganisationItem { MasterID = sa.MasterID, Name = sa.Name, Detail = sa.CompanyName, Checked = @checked };
        }

        public static OrganisationItem From(RPC_Account account, bool @checked)
        {
            // The detail line is the text returned by L.T("Account no.") followed by ": " and the
            // account number.
            return new OrganisationItem { MasterID = account.MasterID, Name = account.Name, Detail = L.T("Account no.") + ": " + account.AccountNumber, Checked = @checked };
        }

        public static OrganisationItem From(RPC_Project project, bool @checked)
        {
            return new OrganisationItem { MasterID = project.MasterID, Name = project.Name, Detail = project.Description, Checked = @checked };
        }
    }
}
