/*
 * Tracks the device position through the platform geolocator once location permission is granted,
 * and sorts each valid fix into a major or minor move. StartMonitoring checks or requests
 * permission, replays the persisted SavedPosition and then subscribes to live updates. Every fix
 * goes through ProcessLocationUpdate, which drops near-zero coordinates, saves the fix and
 * compares it with the previous valid one. State is shared through the singleton Instance, the
 * static IsListening flag and the last valid position. GetLocation and HasPermission are one-off
 * queries that bypass the event flow.
 */
using Common.DependencyServices;
using Common.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Utilities
{
    public class LocationHelper
    {
        /// <summary>
        /// Static, so it guards StartListeningAsync across all callers: listening starts at most
        /// once until StopMonitoring clears the flag.
        /// </summary>
        public static bool IsListening = false;

        private bool LocationAllowed = false;
        private bool PermissionJustReceived = false;

        /// <summary>
        /// Single shared instance; the constructor is private, so every subscriber attaches to the
        /// events of this one object.
        /// </summary>
        public static LocationHelper Instance = new LocationHelper();
        public event EventHandler<bool> PermissionStatusUpdated;
        public event EventHandler<GeoPosition> MajorPositionChange;
        public event EventHandler<GeoPosition> MinorPositionChange;

        /// <summary>
        /// Last fix that passed IsValidLocation; it stays null until the first one, which is why
        /// the first valid fix always counts as a major change.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position PreviousValidPosition = null;
        /// <summary>
        /// Stored through IAppSettings as a semicolon-separated string under "UserGeoPosition".
        /// Each read builds a new GeoPosition, and assigning null stores an empty string.
        /// </summary>
        public static GeoPosition SavedPosition
        {
            get { return new GeoPosition(DependencyService.Get<IAppSettings>().GetString("UserGeoPosition", "")); }
            set { DependencyService.Get<IAppSettings>().SetString("UserGeoPosition", value?.ToSemiColonSepString() ?? ""); }
        }


        private LocationHelper()
        {
        }

        /// <summary>
        /// Checks first and asks the user only when access is not yet allowed, then reports the
        /// final result to PermissionStatusUpdated whether or not it changed.
        /// </summary>
        private async Task CheckPermission()
        {
            LocationAllowed = await DependencyService.Get<ICheckPermissionService>().CheckPermission(Permission.Location);
            PermissionJustReceived = false;
            if (!LocationAllowed)
            {
                LocationAllowed = await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Location);
                if (LocationAllowed)
                    PermissionJustReceived = true;
            }
            PermissionStatusUpdated?.Invoke(this, LocationAllowed);
        }

        /// <summary>
        /// Being async void, callers cannot await it and get control back before permission is
        /// resolved; if permission ends up denied, nothing is subscribed.
        /// </summary>
        public async void StartMonitoring(int desiredAccuracy = 50)
        {
            await CheckPermission();
            if (!LocationAllowed)
                return;

            // Feeds the stored position through the normal path first, so subscribers get a
            // position before the first live fix arrives.
            ProcessLocationUpdate(SavedPosition.ToXamarinPosition());


            var locator = Plugin.Geolocator.CrossGeolocator.Current;
            locator.DesiredAccuracy = desiredAccuracy;
            locator.PositionChanged -= LocationChanged;
            locator.PositionChanged += LocationChanged;

            if (!IsListening)
            {
                // Requests updates at most every 500 ms and only after a move of at least 1 metre,
                // without heading; the returned task is not awaited.
                locator.StartListeningAsync(TimeSpan.FromMilliseconds(500), 1, false, null);

                IsListening = true;
            }


        }
        public void StopMonitoring()
        {
            var locator = Plugin.Geolocator.CrossGeolocator.Current;
            locator.PositionChanged -= LocationChanged;
            locator.StopListeningAsync();
            IsListening = false;
        }

        private void LocationChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            ProcessLocationUpdate(e.Position);
        }

        private void ProcessLocationUpdate(Plugin.Geolocator.Abstractions.Position newPos)
        {
            // Dropped fixes are not saved, raise no event and leave PreviousValidPosition
            // untouched.
            if (!IsValidLocation(newPos)) // It's an invalid location
                return;

            GeoPosition geoPos = new GeoPosition(newPos);
            SavedPosition = geoPos;

            if (PreviousValidPosition == null)     // It's the first position we've got
            {
                MajorPositionChange?.Invoke(this, geoPos);
            }
            else if (GetDistance(newPos, PreviousValidPosition) > 0.5)   // GPS changed position with more than 0.5 km
            {
                // The threshold is in kilometres: two fixes 0.3 km apart raise
                // MinorPositionChange, and two fixes 0.6 km apart raise MajorPositionChange.
                MajorPositionChange?.Invoke(this, geoPos);
            }
            else
            {
                MinorPositionChange?.Invoke(this, geoPos);
            }
            // Updated on every valid fix, so distance is measured from the last fix and not from
            // the last major change; a walk in small steps can keep raising only minor changes.
            PreviousValidPosition = newPos;
        }

        public static bool IsValidLocation(Plugin.Geolocator.Abstractions.Position pos)
        {
            return pos != null && IsValidLocation(pos.Latitude, pos.Longitude);
        }

        public static bool IsValidLocation(double latitude, double longitude)
        {
            // Only positions with both coordinates within 0.1 degree of zero count as invalid, so
            // positions near the equator or the prime meridian alone stay valid.
            return (Math.Abs(latitude) > 0.1f || Math.Abs(longitude) > 0.1f);
        }

        public static double GetDistance(Plugin.Geolocator.Abstractions.Position pos1, Plugin.Geolocator.Abstractions.Position pos2)
        {
            return GetDistance(pos1.Latitude, pos1.Longitude, pos2.Latitude, pos2.Longitude);
        }

        public static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {
            return GeoPosition.Distance(lat1, lon1, lat2, lon2);
        }

        public static bool IsValidLocation(GeoPosition userGeoPos)
        {
            return userGeoPos != null && IsValidLocation(userGeoPos.Latitude, userGeoPos.Longitude);
        }

        /// <summary>
        /// Returns false without prompting only when access is not allowed and askForPermission is
        /// false; otherwise the result comes from RequestPermission, even when the check already
        /// succeeded.
        /// </summary>
        public async Task<bool> HasPermission(bool askForPermission = true)
        {
            LocationAllowed = await DependencyService.Get<ICheckPermissionService>().CheckPermission(Permission.Location);
            if (!LocationAllowed && !askForPermission)
                return false;
            return await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Location);
        }

        /// <summary>
        /// Waits up to 15 seconds for a single fix and stores it in SavedPosition. It skips
        /// ProcessLocationUpdate, so no change events fire and PreviousValidPosition is left as it
        /// was.
        /// </summary>
        public async Task<GeoPosition> GetLocation(bool askForPermission = true)
        {
            LocationAllowed = await DependencyService.Get<ICheckPermissionService>().CheckPermission(Permission.Location);
            if (!LocationAllowed && !askForPermission)
                return null;

            LocationAllowed = await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Location);
            if (!LocationAllowed)
                return null;

            try
            {
				var position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(15));
				if (position != null)
				{
					SavedPosition = new GeoPosition(position.Latitude, position.Longitude);
					return SavedPosition;
				}
            }
            catch (Exception)
            {
            }
            // Reached when the fix is null or the geolocator throws; errors are swallowed and show
            // up only as null.
            return null;
        }

    }
}
