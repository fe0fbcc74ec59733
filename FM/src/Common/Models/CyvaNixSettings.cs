/*
 * Settings object for external login and realm, built through SettingsBase with its own type and
 * exposed as a shared static Instance.
 */
using Common.Models;

namespace FM.Common.Models
{
    public class CyvaNixSettings : SettingsBase
    {
        public string ExternalLoginButtonText { get; set; }
        public string ExternalLoginText { get; set; }
        /// <summary>
        /// External login is offered only when RealmID exceeds 1: RealmID 0 or 1 gives false,
        /// RealmID 2 gives true.
        /// </summary>
        public bool HasExternalLogin => RealmID > 1;
        public string ExternalLoginUrl { get; set; }
        public string CalbedexIDUrl { get; set; }
        public string ExternalLoginHelperLink { get; set; }
        public int RealmID { get; set; }

        public static CyvaNixSettings Instance = new CyvaNixSettings();

        public CyvaNixSettings() : base(typeof(CyvaNixSettings))
        {
        }
    }
}
