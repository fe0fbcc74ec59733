/*
 * Stores and reads string, bool and int values by key in the app's private Android
 * SharedPreferences file named UserSettings. Each call reopens the same preferences file, and each
 * setter writes synchronously with Commit, so a value can be read back right after it is set.
 */
using Android.Content;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.Droid.DependencyServices
{
    public class AppSettings_Android : IAppSettings
    {
        public string GetString(string key, string defaultValue = "")
        {
            // When the key is absent, the supplied default comes back. Android's typed getters
            // throw when the key was stored under a different type.
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            string value = prefs.GetString(key, defaultValue);
            return value;
        }

        public void SetString(string key, string value)
        {
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            // Commit blocks until the value is written, unlike Apply, which writes in the
            // background.
            editor.PutString(key, value).Commit();
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            // The bool and int getters read the same UserSettings file as the string getter, so
            // all types share one key namespace.
            bool value = prefs.GetBoolean(key, defaultValue);
            return value;
        }

        public void SetBool(string key, bool value)
        {
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutBoolean(key, value).Commit();
        }

        public int GetInteger(string key, int defaultValue = 0)
        {
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            int value = prefs.GetInt(key, defaultValue);
            return value;
        }

        public void SetInteger(string key, int value)
        {
            ISharedPreferences prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutInt(key, value).Commit();
        }
    }
}
