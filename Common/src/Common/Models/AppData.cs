/*
 * Settings holder whose static SaveSettings and LoadSettings act on one shared instance. It passes
 * its own type so that SettingsBase reflects over AppData's properties.
 */
using Xamarin.Forms;
using Common.DependencyServices;

namespace Common.Models
{
    public class AppData : SettingsBase
    {
        private static readonly AppData Instance = new AppData();


        public AppData() : base(typeof(AppData)) { }

        public static string VersionNumber { get; set; }

        public static void SaveSettings()
        {
            Instance?.Save();
        }

        public static void LoadSettings()
        {
            Instance?.Load();
        }
    }
}
