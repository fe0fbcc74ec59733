/*
 * Persisted counters and timestamps that AppRater reads and updates, with the base constructor
 * given this type.
 */
using Common.Models;
using System;

namespace Common.Utilities
{
    public class AppRaterData:SettingsBase
    {
        public AppRaterData():base(typeof(AppRaterData))
        {
        }

        /// <summary>
        /// Nullable, so "never launched" stays distinct; the rater sets it once.
        /// </summary>
        public DateTime? FirstLogin { get; set; }
        public DateTime TimeOfLastCrash { get; set; }
        public int AppLaunchCount { get; set; }
        public int ReportsOpened { get; set; }
        public int ReportActionsTaken { get; set; }
        public bool HasRatingPopupBeenClicked { get; set; }
        public int RatingPopupDismissCount { get; set; }
        public DateTime TimeOfLastRatingPopupShown { get; set; }
    }
}
