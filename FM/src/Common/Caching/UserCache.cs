/*
 * Holds the caches, settings and stored config of one user and swaps them when the user changes.
 * SetUser builds a new instance for each email and customer id pair, naming the settings, the
 * config and the database file from a hash of both. The constructor fills the static Instance
 * slots of several caches and the instance fields of the rest, spread over two connections to that
 * file. Initialize then starts the first updates, UpdateUser copies rights from the server reply
 * into Settings, and LogOut clears cached data and the last-used ids.
 */
using System;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;
using FM.PreventiveMaintenance.Caching;
using FM.Rooms.Caching;
using FM.Common.Models;
using FM.Assets.Caching;
using FM.Asset.Caching;
using static FM.Service.WS;
using FM.Common.Helpers;
using Common.Models;

namespace FM.Common.Caching
{
    public class UserCache
    {
        public EventHandler PasswordChanged;

        /// <summary>
        /// Two connections are opened on the same file name. This one comes from
        /// Utilities.GetDatabase and serves the topic, room report, list and report caches. The
        /// next comes from the ISQLite dependency service and serves the building, layer field,
        /// lot, organisation and asset hierarchy caches.
        /// </summary>
        private ExtendedSQLiteConnection cacheDatabase;
        private ExtendedSQLiteConnection database;
        public FloorCache FloorCache;
        public EstateCache EstateCache;
        public BuildingReportCache BuildingReportCache;
        public WorkOrderFolderCache WorkOrderFolderCache;
        public OrganisationCache OrganisationCache;        
        public WorkOrderListCache WorkOrderListCache;
        public PMReportCache PMReportCache;        
        public AssetReportCache AssetReportCache;
        public AssetHierarchyCache AssetHierarchyCache;
        public AssetFolderCache AssetFolderCache;
        public AssetListCache AssetListCache;
        public ProductListCache ProductListCache;
        public AssetRelatedObjectsCache AssetRelatedObjectsCache;
        public ContactPersonCache ContactPersonCache;
        public SignPositionCache SignPositionCache;
        public UserConfig Config;
        public UserSettings Settings;

        private string Email { get; set; }
        private string CustomerID { get; set; }
        /// <summary>
        /// Replaced only through SetUser, and it stays set after LogOut.
        /// </summary>
        public static UserCache Instance { get; private set; }
        private UserCache(string email, string customerID)
        {
            Email = email;
            CustomerID = customerID;
            // Settings, Config and both connections use this same name, so each email and customer
            // id pair gets its own storage.
            string name = (Email + CustomerID).GetHashCode().ToString();

            Settings = new UserSettings(name);
            Settings.Load();

            Config = new UserConfig(name);
            Config.Load();

            // Migration runs once per config, because MigrateToUserConfig sets SettingsMigrated
            // and saves.
            if (!Config.SettingsMigrated)
            {
                MigrateToUserConfig();
            }

            cacheDatabase = Utilities.GetDatabase($"{name}_User.db3");
            database = DependencyService.Get<global::Common.DependencyServices.ISQLite>().GetConnection($"{name}_User.db3");
            
            // These static slots are overwritten each time a user cache is built. After a user
            // switch they point at the new user's connections.
            BuildingCache.Instance = new BuildingCache(database);
            LayerFieldCache.Instance = new LayerFieldCache(database);
            LotCache.Instance = new LotCache(database);
            TopicCache.Instance = new TopicCache(cacheDatabase);
            RoomReportCache.Instance = new RoomReportCache(cacheDatabase);
            OrganisationCache = new OrganisationCache(database);
            AssetHierarchyCache = new AssetHierarchyCache(database);

            EstateCache = new EstateCache(cacheDatabase);
            FloorCache = new FloorCache(cacheDatabase);
            BuildingReportCache = new BuildingReportCache(cacheDatabase);
            WorkOrderFolderCache = new WorkOrderFolderCache(cacheDatabase);
            WorkOrderListCache = new WorkOrderListCache(cacheDatabase);
            PMReportCache = new PMReportCache(cacheDatabase);
            AssetReportCache = new AssetReportCache(cacheDatabase);
            AssetFolderCache = new AssetFolderCache(cacheDatabase);
            AssetListCache = new AssetListCache(cacheDatabase);
            ProductListCache = new ProductListCache(cacheDatabase);
            AssetRelatedObjectsCache = new AssetRelatedObjectsCache(cacheDatabase);
            SignPositionCache = new SignPositionCache(cacheDatabase);
            ContactPersonCache = new ContactPersonCache(cacheDatabase);
        }
        /// <summary>
        /// Copies the last-used building, floor, room, classification and drawing ids and the sort
        /// order from Settings into Config. It also sets the room list type to Drawing, whatever it
        /// was before.
        /// </summary>
        public void MigrateToUserConfig()
        {
            Config.LastUsedBuildingMasterID = Settings.LastUsedBuildingMasterID;
            Config.LastUsedFloorMasterID = Settings.LastUsedFloorMasterID;
            Config.LastUsedRoomMasterID = Settings.LastUsedRoomMasterID;
            Config.LastUsedClassificationMasterID = Settings.LastUsedClassificationMasterID;
            Config.LastUsedDrawingBuildingMasterID = Settings.LastUsedDrawingBuildingMasterID;
            Config.LastUsedDrawingFloorMasterID= Settings.LastUsedDrawingFloorMasterID;
            Config.LastUsedDrawingMasterID = Settings.LastUsedDrawingMasterID;
            Config.ReverseSortOrder = Settings.ReverseSortOrder;
            Config.SettingsMigrated = true;
            Config.RoomListType = RoomListType.Drawing;
            // Force save so the data exist from the beginning
            Config.Save();
        }

        public static void SetUser(string email, string customerID)
        {
            // Calling again with the same email and customer id keeps the existing instance and
            // its open connections. Any other pair disposes the old instance first, closing its
            // connections before the new user's file is opened.
            if (Instance == null || email != Instance.Email || customerID != Instance.CustomerID)
            {
                Instance?.Dispose();
                Instance = new UserCache(email, customerID);
            }
        }

        /// <summary>
        /// Each connection is closed inside a lock on itself, the same object the caches lock
        /// around their table work. Closing therefore waits until a running cache operation has
        /// left its lock.
        /// </summary>
        void Dispose()
        {
            if (database != null)
            {
                lock (database)
                {
                    database.CloseConnection();
                    database.Dispose();
                }
            }

            if (cacheDatabase != null)
            {
                lock (cacheDatabase)
                {
                    cacheDatabase.CloseConnection();
                    cacheDatabase.Dispose();
                }
            }
        }
        /// <summary>
        /// Update(true) is started on the caches in this order. The calls go through the static
        /// Instance, so they act on the current user even when Initialize is called on an older
        /// object.
        /// </summary>
        public void Initialize()
        {
            // Cache building information as early as possible  
            BuildingCache.Instance.Update(true);

            // The asset hierarchy is fetched only when the user has building parts access, and
            // organisations and topics only with preventive maintenance access. UpdateUser sets
            // both flags from the server reply.
            if (Settings.HasBuildingPartsAccess == true)
            {
                Instance.AssetHierarchyCache.Update(true);
            }

            if (Settings.HasPreventiveMaintenanceAccess == true)
            {
                Instance.OrganisationCache.Update(true);
                TopicCache.Instance.Update(true);
            }

            LayerFieldCache.Instance.Update(true);
            LotCache.Instance.Update(true);
            Instance.FloorCache.Update(true);
            Instance.EstateCache.Update(true);
            Instance.SignPositionCache.Update(true);
            Instance.ContactPersonCache.Update(true);

            // LogOut sets this id to -1, which skips the room report load here. Otherwise the last
            // building and floor are passed to UpdatePlacement before Update starts.
            if (Config.LastUsedBuildingMasterID > 0)
            {
                RoomReportCache.Instance.UpdatePlacement(Config.LastUsedBuildingMasterID, Config.LastUsedFloorMasterID);
                RoomReportCache.Instance.Update(true);
            }
        }


        public void CheckUserPermissions(Action<Exception, System.Xml.Linq.XElement> failedCallback)
        {
            // UpdateUser is the success callback, so Settings change only when the rights check
            // answers. Failures go to the caller's callback.
            S.BeginCheckUserRights(failedCallback, UpdateUser);
        }

        public void UpdateUser(Service.UserMobile user)
        {
            Language.LoadFromString("da-dk", user.Language);

            // The shared user data is saved on its own before the per-user Settings, with the
            // email stored in lower case.
            global::Common.Models.UserData.Email = user.Email.ToLower();
            global::Common.Models.UserData.DisplayedName = user.Name;
            global::Common.Models.UserData.SiteRightsID = user.SiteRightsID;
            global::Common.Models.UserData.SaveSettings();

            Settings.IsExternal = user.IsExternalMobileUser;
            Settings.IsQRCheckInEnabled = user.IsQRCheckInEnabled;
            Settings.IsDispatcher = user.IsDispatcher;
            Settings.CompanyRequiresApproval = user.CompanyRequiresApproval;
            Settings.CompanyUserMasterId = user.CompanyUserMasterId;
            
            Settings.HasBuildingPartsAccess = user.HasBuildingParts;
            Settings.HasPreventiveMaintenanceAccess = user.HasPreventiveMaintenance;
            Settings.HasHelpdeskAccess = user.HasHelpdeskAccess;

            Settings.AllowEditPreventiveMaintenance = user.AllowEditPreventiveMaintenance;
            Settings.AllowEditHelpDesk = user.AllowEditHelpDesk;
            Settings.AllowEditBuildingParts = user.AllowEditBuildingParts;
            Settings.AllowEditBuildingMass = user.AllowEditBuildingMass;

            Settings.IsPreventiveMaintenanceAdmin = user.IsPreventiveMaintenanceAdmin;
            Settings.IsHelpDeskAdmin = user.IsHelpDeskAdmin;
            Settings.IsHelpdeskQrEnabled = user.IsHelpdeskQrEnabled;
            Settings.IsPreventiveMaintenanceQrEnabled = user.IsPreventiveMaintenanceQrEnabled;
            Settings.IncludeInvoices = user.IncludeInvoices;
            Settings.UseProjectForAllWorkorders = user.UseProjectForAllWorkorders;
            Settings.UseProjectForBudgetAndInvoice = user.UseProjectForBudgetAndInvoice;
            Settings.TaskCompletion_CustomLabel = user.TaskCompletion_CustomLabel;
            Settings.TaskCompletion_CustomButton = user.TaskCompletion_CustomButton;
            Settings.HasSpaceManagementAccess = user.HasSpaceManagementAccess;
            Settings.AllowSpaceManagement = user.AllowSpaceManagement;
            Settings.HasDrawingAccess = user.HasDrawingAccess;
            Settings.TimeRegistrationRequired = user.TimeRegistrationRequired;
            Settings.ShowTimeRegistrationAndCommentOnComplete = user.ShowTimeRegistrationAndCommentOnComplete;
            Settings.ARModeEnabled = user.ARModeEnabled;
            Settings.AllowEditMeters = user.AllowEditMeters;

            // When the reply carries no model list, RequiresCameraFix keeps its earlier value.
            // Otherwise it is true only if this device's model string is in the list.
            if (user.ModelsRequiringCameraFix != null)
            {
                var iosModel = DependencyService.Get<global::Common.DependencyServices.IAppUtils>().GetDeviceModel();
                Settings.RequiresCameraFix = user.ModelsRequiringCameraFix.Contains(iosModel);
            }
            // All the Settings changes above are persisted in one save here.
            Settings.Save();
        }

        /// <summary>
        /// Each call builds a separate cache for one asset on the shared cache connection, apart
        /// from the AssetReportCache field.
        /// </summary>
        public AssetReportCache GetAssetReportCache(int assetMasterID)
        {
            return new AssetReportCache(cacheDatabase) { MasterID = assetMasterID };
        }

        /// <summary>
        /// Clears the static caches first, then the instance caches, covering each cache created in
        /// the constructor.
        /// </summary>
        public void ClearCaches()
        {
            BuildingCache.Instance.Clear();
            LotCache.Instance.Clear();
            LayerFieldCache.Instance.Clear();
            TopicCache.Instance.Clear();
            RoomReportCache.Instance.Clear();

            FloorCache.Clear();
            EstateCache.Clear();
            BuildingReportCache.Clear();
            WorkOrderFolderCache.Clear();
            OrganisationCache.Clear();
            WorkOrderListCache.Clear();
            PMReportCache.Clear();
            AssetReportCache.Clear();
            AssetHierarchyCache.Clear();
            AssetFolderCache.Clear();
            AssetListCache.Clear();
            ProductListCache.Clear();
            AssetRelatedObjectsCache.Clear();
            SignPositionCache.Clear();
            ContactPersonCache.Clear();
        }

        /// <summary>
        /// Does nothing when no user was ever set. The instance and its connections stay open; only
        /// cached data is cleared, and the last-used ids are set to -1, a value Initialize's
        /// building check skips.
        /// </summary>
        public static void LogOut()
        {
            if (UserCache.Instance == null)
                return;

            UserCache.Instance.ClearCaches();
            UserCache.Instance.Config.LastUsedBuildingMasterID = -1;
            UserCache.Instance.Config.LastUsedClassificationMasterID = -1;
            UserCache.Instance.Config.LastUsedDrawingBuildingMasterID = -1;
            UserCache.Instance.Config.LastUsedDrawingFloorMasterID = -1;
            UserCache.Instance.Config.LastUsedDrawingMasterID = -1;
            UserCache.Instance.Config.LastUsedFloorMasterID = -1;
            UserCache.Instance.Config.LastUsedRoomMasterID = -1;
        }
    }
}
