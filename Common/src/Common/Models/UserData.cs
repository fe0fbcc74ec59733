/*
 * Holds the signed-in user's session and selected project as static properties shared across the
 * app. A single private instance of this SettingsBase subclass is used only to persist the
 * properties through Save and to restore them through Load. Callers set the properties and then
 * call SaveSettings or SetProject to write them, and LoadSettings reads them back. Login and
 * impersonation state are derived from Email, Auth and IsDemoUser rather than stored.
 */
using System;

namespace Common.Models {
    public class UserData : SettingsBase{
        private static readonly UserData Instance = new UserData();
        public static string DisplayedName { get; set; }
        public static int UserID { get; set; }
        public static string Email { get; set; }
        public static string Auth { get; set; }
        public static int SiteRightsID { get; set; }
        public static string EndPoint { get; set; }
        public static string CustomerID { get; set; }
        public static bool IsDemoUser { get; set; }
        public static string PhoneNumber { get; set; }
        public static int ProjectID { get; set; }
        public static string UserLanguageID { get; set; }
        public static bool UseProjectLanguage { get; set; }

        public UserData() : base(typeof(UserData)) { }

        /// <summary>
        /// A demo user never counts as logged in, even when both Email and Auth are set.
        /// </summary>
        public static bool IsLoggedIn => !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Auth) && !IsDemoUser;
        public static bool IsCalbedex => Email?.Contains("@calbedex") ?? false;

        public static bool IsSuperAdmin => !string.IsNullOrEmpty(ImpersonatorEmail);
        public static bool IsImpersonator => IsSuperAdmin && !string.Equals(ImpersonatorEmail, Email, StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Auth is split on ':' and needs at least three parts with an '@' in the second: "x:a@b:y"
        /// yields "a@b", while a null Auth yields null.
        /// </summary>
        public static string ImpersonatorEmail => (Auth ?? "").Split(':') is { Length: > 2 } split && split[1].Contains("@") ? split[1] : null;

        /// <summary>
        /// Email is kept while Auth is emptied, and the empty Auth alone makes IsLoggedIn false.
        /// </summary>
        public static void LogOut() {
            UserID = 0;
            DisplayedName = "";
            Auth = "";
            IsDemoUser = false;
            ProjectID = 0;
            EndPoint = null;
            Instance?.Save();
        }

        public static void SaveSettings() {
            Instance?.Save();
        }

        public static void LoadSettings() {
            Instance?.Load();
        }

        public static void SetProject(int projectID) {
            ProjectID = projectID;
            SaveSettings();
        }
    }
}
