/*
 * Adds result-callback, permission and memory-tracking helpers to the Forms activity.
 * StartActivity keeps one callback, and OnActivityResult invokes it once and then clears it.
 * RequestPermissionsAsync asks the system for permissions and awaits an AutoResetEvent.
 * OnRequestPermissionsResult signals that event, and the task then rechecks the grants. Memory
 * trim events are timestamped in static fields that every instance shares.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Common.Droid.Controls
{
    public class ExtentedFormsAppCompatActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Auto-reset: each Set releases one waiter, so each permission result completes at most
        /// one pending request.
        /// </summary>
        AutoResetEvent stopWaitHandle = new AutoResetEvent(false);
        public event EventHandler PermissionResultReceived;

        public static DateTime LastTrimMemoryEvent => lastTrimMemoryEvent;
        /// <summary>
        /// MinValue means no trim event has arrived since the process started.
        /// </summary>
        private static DateTime lastTrimMemoryEvent = DateTime.MinValue;
        public static DateTime LastCriticalMemoryEvent => lastCriticalMemoryEvent;
        private static DateTime lastCriticalMemoryEvent = DateTime.MinValue;

        /// <summary>
        /// A single slot, so starting a second activity before the first returns replaces the
        /// earlier callback. Both overloads use request code 0.
        /// </summary>
        Action<int, Result, Intent> _resultCallback;

        public void StartActivity(Type activityType, Action<int, Result, Intent> resultCallback)
        {
            _resultCallback = resultCallback;

            var intent = new Intent(this, activityType);
            StartActivityForResult(intent, 0);
        }

        public void StartActivity(Intent intent, Action<int, Result, Intent> resultCallback)
        {
            _resultCallback = resultCallback;

            StartActivityForResult(intent, 0);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if ((_resultCallback != null))
            {
                _resultCallback(requestCode, resultCode, data);
                // Cleared after one use, so a later result with no registered callback is ignored.
                _resultCallback = null;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Only wakes the waiting request. The grant arrays are ignored, because
            // RequestPermissionsAsync reads the state again with IsGranted.
            stopWaitHandle.Set();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            lastTrimMemoryEvent = DateTime.Now;
            // Only these two levels count as critical.
            if (level == TrimMemory.RunningCritical || level == TrimMemory.RunningLow)
            {
                lastCriticalMemoryEvent = DateTime.Now;
            }

            base.OnTrimMemory(level);
        }

        public async Task<bool> RequestPermissionsAsync(string[] permissions)
        {
            // Below API 23, permissions are granted at install, so no prompt is needed.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (!IsGranted(permissions))
                {
                    RequestPermissions(permissions, 0);
                    await WaitHandleAsTask(stopWaitHandle);
                    // Re-reads every permission, so a partial grant returns false.
                    return IsGranted(permissions);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        public bool IsGranted(string[] permissions)
        {
            return permissions.All(IsGranted);
        }

        public bool IsGranted(string permission)
        {
            // Treats everything as granted below API 23, which matches the install-time model.
            return (int)Build.VERSION.SdkInt < 23 || this.CheckSelfPermission(permission) == Android.Content.PM.Permission.Granted;
        }

        static Task WaitHandleAsTask(WaitHandle handle)
        {
            return WaitHandleAsTask(handle, Timeout.InfiniteTimeSpan);
        }

        static Task WaitHandleAsTask(WaitHandle handle, TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<object>();
            // With executeOnlyOnce set to true, the callback fires once, either on signal or on
            // timeout. A timeout cancels the task.
            var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => {
                var localTcs = (TaskCompletionSource<object>)state;
                if (timedOut)
                    localTcs.SetCanceled();
                else
                    localTcs.SetResult(null);
            }, tcs, timeout, true);
            // Releases the thread-pool registration once the task finishes, whatever the outcome.
            tcs.Task.ContinueWith((_, state) => ((RegisteredWaitHandle)state).Unregister(null), registration, TaskScheduler.Default);
            return tcs.Task;
        }

        public override void OnBackPressed()
        {
            // The popup plugin handles the back press first. The default activity back handling
            // runs only through this callback.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => {
                base.OnBackPressed();
            });
        }
    }
}
