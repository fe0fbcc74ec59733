/*
 * Per-user permissions and company options kept through SettingsBase under a key prefix. Derived
 * flags combine them: whether to show the QR button, whether the user lacks access to every object
 * module or any right to create, how many modules are enabled, and whether meter readings may be
 * added.
 */
using FM.Common.ViewModels;
using Common.Models;

namespace FM.Common.Models
{
    public class UserSettings : SettingsBase
    {
        public int LastUsedBuildingMasterID { get; set; }
        public int LastUsedFloorMasterID { get; set; }
        public int LastUsedRoomMasterID { get; set; }
        public int LastUsedClassificationMasterID { get; set; }

        public bool IsExternal { get; set; }
        public bool IsDispatcher { get; set; }
        public bool CompanyRequiresApproval { get; set; }
        public int CompanyUserMasterId { get; set; }
        public bool HasBuildingPartsAccess { get; set; }
        public bool HasPreventiveMaintenanceAccess { get; set; }
        public bool HasHelpdeskAccess { get; set; }
        public bool AllowEditPreventiveMaintenance { get; set; }
        public bool AllowEditHelpDesk { get; set; }
        public bool AllowEditBuildingParts { get; set; }
        public bool AllowEditBuildingMass { get; set; }
        public bool IsPreventiveMaintenanceAdmin { get; set; }
        public bool IsHelpDeskAdmin { get; set; }
        public bool IsHelpdeskQrEnabled { get; set; }
        public bool IsPreventiveMaintenanceQrEnabled { get; set; }

        public bool IncludeInvoices { get; set; }
        public bool UseProjectForAllWorkorders { get; set; }
        public bool UseProjectForBudgetAndInvoice { get; set; }

        public string TaskCompletion_CustomLabel { get; set; }
        public string TaskCompletion_CustomButton { get; set; }

        public bool HasSpaceManagementAccess { get; set; }
        public bool AllowSpaceManagement { get; set; }

        public bool HasDrawingAccess { get; set; }

        public bool TimeRegistrationRequired { get; set; }
        public bool ShowTimeRegistrationAndCommentOnComplete { get; set; }

        public int LastUsedDrawingBuildingMasterID { get; set; }
        public int LastUsedDrawingFloorMasterID { get; set; }
        public int LastUsedDrawingMasterID { get; set; }
        public bool ReverseSortOrder { get; set; } = false;

        public bool IsQRCheckInEnabled { get; set; }
        /// <summary>
        /// True when QR is enabled for either helpdesk or preventive maintenance.
        /// </summary>
        public bool ShowQrButton => IsHelpdeskQrEnabled || IsPreventiveMaintenanceQrEnabled;
        /// <summary>
        /// True only when none of the three module accesses is granted.
        /// </summary>
        public bool NoObjectAccess => !HasPreventiveMaintenanceAccess && !HasBuildingPartsAccess && !HasHelpdeskAccess;

        /// <summary>
        /// True when the user has none of the three module accesses, or has no edit right in any of
        /// them. Example: helpdesk access with only AllowEditBuildingParts set gives false.
        /// </summary>
        public bool NoCreationAccess => (!HasPreventiveMaintenanceAccess && !HasBuildingPartsAccess && !HasHelpdeskAccess)
            || (!AllowEditBuildingParts && !AllowEditHelpDesk && !AllowEditPreventiveMaintenance);

        public bool ARModeEnabled { get; set; }

        /// <summary>
        /// Counts only building parts and preventive maintenance, not helpdesk, so the result is 0,
        /// 1 or 2.
        /// </summary>
        public int ModuleCount
        {
            get
            {
                var count = 0;
                if (HasBuildingPartsAccess)
                    count++;
                if (HasPreventiveMaintenanceAccess)
                    count++;
                return count;
            }
        }

        /// <summary>
        /// Read elsewhere; nothing in this class sets or derives it.
        /// </summary>
        public bool RequiresCameraFix { get; set; }

        public bool AllowEditMeters { get; set; }
        /// <summary>
        /// True for building part editors, for external users or for meter editors, whatever their
        /// other rights.
        /// </summary>
        public bool AllowAddReading => AllowEditBuildingParts || IsExternal || AllowEditMeters;

        public UserSettings(string prefix) : base(typeof(UserSettings))
        {
            Prefix = prefix;
        }
    }
}
