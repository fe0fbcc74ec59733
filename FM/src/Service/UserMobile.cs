/*
 * Holds the signed-in user's profile and per-feature access, edit and QR flags as plain settable
 * properties with no logic; every bool reads false and every int 0 until set, and the string list
 * is null until assigned.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class UserMobile
	{
		public string Email { get; set; }
		public string Name { get; set; }
		public string Language { get; set; }
		public int SiteRightsID { get; set; }
		public int CompanyUserMasterId { get; set; }
		public bool IsExternalMobileUser { get; set; }
		public bool IsQRCheckInEnabled { get; set; }
		public bool IsDispatcher { get; set; }
		public bool CompanyRequiresApproval { get; set; }
		public bool HasBuildingParts { get; set; }
		public bool HasPreventiveMaintenance { get; set; }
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
		/// <summary>
		/// The underscore is part of these two property names, so any code that binds or maps them
		/// by name has to match it exactly.
		/// </summary>
		public string TaskCompletion_CustomLabel { get; set; }
		public string TaskCompletion_CustomButton { get; set; }
		public bool HasSpaceManagementAccess { get; set; }
		public bool AllowSpaceManagement { get; set; }
		public bool HasDrawingAccess { get; set; }
		public bool TimeRegistrationRequired { get; set; }
		public bool ShowTimeRegistrationAndCommentOnComplete { get; set; }
		public bool ARModeEnabled { get; set; }
		public bool AllowEditMeters { get; set; }
		public List<string> ModelsRequiringCameraFix { get; set; }
	}
}
