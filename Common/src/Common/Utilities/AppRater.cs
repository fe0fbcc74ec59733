/*
 * Decides when to ask the user to rate the app. The non-generic base lets callers record launches,
 * crashes and report activity without knowing the data type. The generic subclass saves each
 * counter change at once through its AppRaterData, and gates the popup on fixed thresholds plus a
 * score computed by the subclass.
 */
using Common.Models;
using System;

namespace Common.Utilities
{
    public abstract class AppRater
    {
        public abstract void AppLaunched();
        public abstract void AppCrashed();
        public abstract void ReportOpened();
        public abstract void ReportActionTaken();
        public abstract bool ShouldShowRatingPopup();
    }


    public abstract class AppRater<T>:AppRater where T : AppRaterData
    {
        protected T Data;
        protected abstract int MinimumScore { get; }
        protected abstract int ComputeScore();
        private const int MinDaysSinceCrash = 7;
        private const int MinDaysFromFirstLogin = 7;
        private const int MinDaysBetweenShowings = 7;
        private const int MinimumAppLaunchCount = 30;
        private const int MaxDismissCount = 2;
        /// <summary>
        /// Loads the saved counters once at construction, so every later increment builds on the
        /// persisted values.
        /// </summary>
        protected AppRater(T data) { Data = data;
            Data.Load();
        }

        public override void AppLaunched()
        {
            // Set only on the first recorded launch and never overwritten afterwards.
            if (Data.FirstLogin == null)
                Data.FirstLogin = DateTime.Now;
            ++Data.AppLaunchCount;

            Data.Save();
        }

        public override void AppCrashed()
        {
            Data.TimeOfLastCrash = DateTime.Now;
            Data.Save();
        }

        public override void ReportOpened()
        {
            ++Data.ReportsOpened;
            Data.Save();
        }
        public override void ReportActionTaken()
        {
            ++Data.ReportActionsTaken;
            Data.Save();
        }


        /// <summary>
        /// Each check vetoes the popup, and only when all of them pass is the subclass score
        /// consulted. For example, 35 launches, no crash for 10 days, a first login 20 days ago and
        /// a long gap since the last showing still need ComputeScore to exceed MinimumScore; an
        /// equal score returns false.
        /// </summary>
        public override bool ShouldShowRatingPopup()
        {
            if (Data.HasRatingPopupBeenClicked)
                return false;
            if (Data.RatingPopupDismissCount >= MaxDismissCount)
                return false;
            if ((DateTime.Now - Data.TimeOfLastCrash).TotalDays < MinDaysSinceCrash)
                return false;
            if (Data.AppLaunchCount < MinimumAppLaunchCount)
                return false;
            if ((DateTime.Now - Data.TimeOfLastRatingPopupShown).Days < MinDaysBetweenShowings)
                return false;
            if (Data.FirstLogin == null || (DateTime.Now - Data.FirstLogin.Value).Days < MinDaysFromFirstLogin)
                return false;

            return ComputeScore() > MinimumScore;
        }
    }
}
