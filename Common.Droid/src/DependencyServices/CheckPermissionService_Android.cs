/*
 * Maps the app's Permission values to Android manifest permissions, then checks or requests them
 * through the main ExtentedFormsAppCompatActivity. Document access is treated as always granted.
 * The class can also open the system settings page for the app so the user can change permissions
 * manually. Forms.Context must be that activity type, or the casts throw.
 */
using System.Threading.Tasks;
using Android.Content;
using Common.Droid.Controls;
using Common.DependencyServices;
using Xamarin.Forms;
using Android;

namespace Common.Droid.DependencyServices
{
    public class CheckPermissionService_Android : ICheckPermissionService
    {
        /// <summary>
        /// Each app permission maps to a group of Android permissions; IsGranted and
        /// RequestPermissionsAsync on the activity decide how the group is judged.
        /// </summary>
        private string[] GetAndroidPermissionNames(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    // The camera group also includes flashlight, so a torch can be used with the
                    // camera.
                    return new string[] { Manifest.Permission.Camera, Manifest.Permission.Flashlight };
                case Permission.Location:
                    return new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
                case Permission.Storage:
                    return new string[] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage };
            }
            // Document and any other unmapped value give an empty array.
            return new string[0];
        }

        public async Task<bool> CheckPermission(Permission permission)
        {
            // Document access needs no runtime permission on Android, so no check or prompt
            // happens.
            if (permission == Permission.Document)
                return true;

            // Nothing here awaits, so the method completes synchronously with the activity's
            // answer.
            var activity = (ExtentedFormsAppCompatActivity)Forms.Context;
            return activity.IsGranted(GetAndroidPermissionNames(permission));
        }

        public async Task<bool> RequestPermission(Permission permission)
        {
            if (permission == Permission.Document)
                return true;

            return await RequestPermissions(GetAndroidPermissionNames(permission));
        }

        /// <summary>
        /// The result comes from the activity, which completes the task when Android returns the
        /// permission results.
        /// </summary>
        private async Task<bool> RequestPermissions(string[] permissions)
        {
            ExtentedFormsAppCompatActivity activity = (ExtentedFormsAppCompatActivity)Forms.Context;
            return await activity.RequestPermissionsAsync(permissions);
        }

        public void OpenPermissionSettings()
        {
            var intent = new Intent();
            intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.AddCategory("android.intent.category.DEFAULT");
            intent.SetData(Android.Net.Uri.Parse("package:" + Forms.Context.PackageName));
            // NewTask is needed because Forms.Context may start the settings screen outside the
            // app's current task.
            intent.AddFlags(ActivityFlags.NewTask);
            // NoHistory and ExcludeFromRecents keep the settings screen out of the back stack and
            // recent apps once the user leaves it.
            intent.AddFlags(ActivityFlags.NoHistory);
            intent.AddFlags(ActivityFlags.ExcludeFromRecents);
            Forms.Context.StartActivity(intent);
        }
    }
}
