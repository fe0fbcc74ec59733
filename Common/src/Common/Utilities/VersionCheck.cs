/*
 * Periodically downloads an XML version manifest and classifies the running app's
 * platform-prefixed version as current, still supported or outdated. Start schedules repeating
 * checks and runs one at once, and Stop ends the repeats at the next tick. HandleResult stores the
 * outcome in LatestResult, which CanLogin reads, and it shows the matching alert and raises an
 * event. The showingAlert flag keeps dialogs from stacking. After an optional-update prompt, or a
 * call to Delay, the optional prompt stays hidden for askAgainDelay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Common.DependencyServices;
using Calbedex.Shared.Util;
using Xamarin.Forms;

namespace Common.Utilities
{
    public class VersionCheck
    {
        public static VersionCheck Instance { get; } = new VersionCheck();

        private DateTime? lastUpdateDelayTime;
        /// <summary>
        /// One hour: how long optional-update prompts and the UpdateAvailable event stay suppressed
        /// after Delay.
        /// </summary>
        private readonly TimeSpan askAgainDelay = new TimeSpan(1, 0, 0);
        private bool showingAlert;
        private int IntervalMinutes = 2; // check every 2 minutes

        public string VersionURL { get; set; }
        public string AppStoreURL { get; set; }
        public Action LogOut { get; set; }

        public event EventHandler UpdateRequired;
        public event EventHandler UpdateAvailable;

        private class Version
        {
            public string Number { get; set; }
            public VersionStatus Status { get; set; }

            public string VersionNumber
            {
                // Takes the part after the first dash, so "android-1.2.3-beta" gives "1.2.3"; a
                // Number without a dash makes this throw.
                get { return Number.Split('-')[1]; }
            }

            public string VersionPrefix
            {
                get { return Number.Split('-')[0]; }
            }

            // e.g. from Number="android-1.2.3" you get a Version with the following properties
            // VersionNumber = "1.2.3" and VersionPrefix = "android"

            public static Version FromXML(XElement x)
            {
                XAttribute statusAttr = x.Attribute("Status");
                VersionStatus status = VersionStatus.None;
                // A missing or unrecognised Status attribute leaves None; a missing Number
                // attribute throws, and HandleResult's catch absorbs it.
                if (statusAttr?.Value == "debug")
                    status = VersionStatus.Debug;
                else if (statusAttr?.Value == "appstore")
                    status = VersionStatus.AppStore;
                return new Version { Number = x.Attribute("Number").Value, Status = status };
            }

            public enum VersionStatus
            {
                None,
                Debug,
                AppStore
            }
        }

        public bool Running { get; private set; }

        public VersionCheckResult LatestResult { get; private set; }

        public bool CanLogin
        {
            get
            {
                // Login is allowed when the version is current, or when it is only outdated but
                // prompts are suppressed because Delay was called less than an hour ago.
                return LatestResult == VersionCheckResult.OK
                    || (LatestResult == VersionCheckResult.UpdateAvailable && !ShowAvailableUpdates);
            }
        }

        public void Start()
        {
            // Guards against a second timer, since each Start would otherwise add another
            // repeating check.
            if (Running)
                return;
            Running = true;
            // Device.StartTimer repeats while the callback returns true, so returning Running lets
            // Stop end the loop at the next tick; without internet the tick is skipped and
            // LatestResult stays unchanged.
            Device.StartTimer(new TimeSpan(0, IntervalMinutes, 0), () =>
            {
                if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
                    new SimpleHttpClient().DownloadStreamAsync(VersionURL, HandleResult, (e) => HandleError(), 0);
                return Running;
            });

            // The timer first fires only after the interval, so one check runs immediately as
            // well.
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
                new SimpleHttpClient().DownloadStreamAsync(VersionURL, HandleResult, (e) => HandleError(), 0);
        }

        private async void HandleError()
        {
            // Retries only while no result is known, and only once after 100 ms; the retry's error
            // handler is empty, so failures do not loop.
            if (LatestResult == VersionCheckResult.Unknown)
            {
                await System.Threading.Tasks.Task.Delay(100); // wait a moment and try again
                await new SimpleHttpClient().DownloadStreamAsync(VersionURL, HandleResult, (e) => { }, 0);
            }
        }

        public void Stop()
        {
            Running = false;
        }

        public void ForceCheck()
        {
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
                new SimpleHttpClient().DownloadStreamAsync(VersionURL, HandleResult, (e) => HandleError(), 0);
        }

        public void Delay()
        {
            lastUpdateDelayTime = DateTime.Now;
        }

        private void ShowUpdateAvailable(Version currentVersion)
        {
            // The flag is set before dispatching to the main thread, so checks that arrive before
            // the dialog opens do not queue a second one.
            if (showingAlert)
                return;
            showingAlert = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                Page page = CalbedexUtil.GetCurrentPage();
                if (page == null)
                {
                    showingAlert = false;
                    return;
                }

                if (await page.DisplayAlert(L.T("App update ready"), GetUpgradeText(currentVersion), L.T("Update now"), L.T("Later")))
                    OpenAppStore();
                showingAlert = false;
                // Whichever button was pressed, the optional prompt is then suppressed for an
                // hour.
                Delay();
            });
        }

        private void ShowUpdateRequired(Version currentVersion)
        {
            if (showingAlert)
                return;
            showingAlert = true;
            // Unlike the optional prompt, the page is looked up on the calling thread before
            // dispatching.
            Page page = CalbedexUtil.GetCurrentPage();
            if (page == null)
            {
                showingAlert = false;
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await page.DisplayAlert(L.T("App update ready"), GetUpgradeText(currentVersion), L.T("Update now"));
                // The dialog has one button, so after it is dismissed the store always opens and
                // LogOut runs; Delay is not called, so every later check prompts again.
                OpenAppStore();
                LogOut?.Invoke();
                showingAlert = false;
            });
        }

        public void OpenAppStore()
        {
            Device.OpenUri(new Uri(AppStoreURL));
        }

        private string GetUpgradeText(Version currentVersion)
        {
            string text = L.T("Get the new app version with more features and stability improvements.") + "\n\n";
            text += string.Format(L.T("Your version: {0}"), VersionNumber);
            // currentVersion is null when no AppStore entry matches this platform's prefix, and
            // then the new-version line is left out.
            if (currentVersion != null)
                text += "\n" + string.Format(L.T("New version: {0}"), currentVersion.VersionNumber);
            return text;
        }

        private void HandleResult(System.IO.Stream stream)
        {
            try
            {
                // A missing Current or Supported element, or a malformed version, throws inside
                // this try and is ignored, leaving LatestResult as it was.
                XElement element = XElement.Parse(new System.IO.StreamReader(stream).ReadToEnd());

                List<Version> currentVersions = element.Element("Current").Elements("Version").Select(Version.FromXML).ToList();
                List<Version> acceptedVersions = element.Element("Supported").Elements("Version").Select(Version.FromXML).ToList();

                // Only AppStore entries for this platform are candidates for the advertised new
                // version.
                List<Version> prefixedCurrentVersions = currentVersions
                    .Where(x => x.Status == Version.VersionStatus.AppStore && x.VersionPrefix == VersionPrefix)
                    .ToList();

                Version currentVersion = prefixedCurrentVersions.FirstOrDefault();

                if (currentVersion != null)
                {
                    // pick the latest version.
                    foreach (var version in prefixedCurrentVersions)
                    {
                        // The comparison is numeric per component, so between android-1.9.0 and
                        // android-1.10.0 the latter is kept.
                        if (IsVersionV1LessThanV2(currentVersion.VersionNumber, version.VersionNumber))
                            currentVersion = version;
                    }
                }

                // Membership is tested against all Current entries of any status, before
                // Supported; a version found in neither list counts as requiring an update.
                if (ContainsAppVersion(currentVersions))
                {
                    LatestResult = VersionCheckResult.OK;
                }
                else if (ContainsAppVersion(acceptedVersions))
                {
                    LatestResult = VersionCheckResult.UpdateAvailable;
                    // The UpdateAvailable event is raised only when prompts are not suppressed,
                    // while UpdateRequired below always fires.
                    if (ShowAvailableUpdates)
                    {
                        ShowUpdateAvailable(currentVersion);
                        UpdateAvailable?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    LatestResult = VersionCheckResult.UpdateRequired;
                    ShowUpdateRequired(currentVersion);
                    UpdateRequired?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        private bool ShowAvailableUpdates
        {
            get
            {
                // True if Delay was never called or more than an hour has passed since: 30 minutes
                // after Delay gives false, 61 minutes gives true.
                if (lastUpdateDelayTime.HasValue)
                {
                    TimeSpan? elapsedTime = DateTime.Now - lastUpdateDelayTime;
                    TimeSpan waitTime = askAgainDelay;

                    if (elapsedTime == null) return false;
                    return elapsedTime > waitTime;
                }
                return true;
            }
        }

        private static bool ContainsAppVersion(IEnumerable<Version> list)
        {
            // Matches the full "prefix-number" string exactly, and a null list counts as not
            // found.
            return list?.FirstOrDefault(x => x.Number == AppVersion) != null;
        }

        public static string AppVersion
        {
            get
            {
                return $"{VersionPrefix}-{VersionNumber}";
            }
        }

        public static string VersionNumber
        {
            get { return DependencyService.Get<IAppUtils>().GetAppVersion(); }
        }

        public static string VersionPrefix
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return "android";
                    case Device.iOS:
                        return "ios";
                    case Device.UWP:
                        return "windows";
                    default:
                        // On other platforms the prefix is empty, so AppVersion becomes "-" plus
                        // the number and matches only manifest entries with an empty prefix.
                        return "";
                }
            }
        }

        public static bool IsVersionV1LessThanV2(string v1, string v2)
        {
            // A null version is treated as empty, and an empty version ranks below any non-empty
            // one.
            v1 = v1 ?? "";
            v2 = v2 ?? "";

            if (v1 == v2)
                return false;
            if (v2 == "")
                return false;
            if (v1 == "")
                return true;

            // Components must be integers, or int.Parse throws a FormatException.
            var list1 = v1.Split('.').Select(int.Parse).ToList();
            var list2 = v2.Split('.').Select(int.Parse).ToList();

            for (int i = 0; i < Math.Max(list1.Count, list2.Count); i++)
            {
                // Missing trailing components count as 0, so "1.2" and "1.2.0" are equal while
                // "1.2" is less than "1.2.1".
                int versionNumber1 = i < list1.Count ? list1[i] : 0;
                int versionNumber2 = i < list2.Count ? list2[i] : 0;
                if (versionNumber1 < versionNumber2)
                    return true;
                if (versionNumber1 > versionNumber2)
                    return false;
            }
            return false;
        }
    }
}
