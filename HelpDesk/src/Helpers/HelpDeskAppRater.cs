/*
 * Scores app usage for a rating prompt as opened reports capped at 20, plus report actions taken,
 * plus reportings created, which are counted and saved on each creation.
 */
using System;
using Common.Utilities;
using SQLite;

namespace HelpDesk.Helpers
{
    public class HelpDeskAppRater : AppRater<HelpDeskAppRaterData>
    {
        protected override int MinimumScore => 50;

        public HelpDeskAppRater()
            : base(new HelpDeskAppRaterData())
        { 
        }

        public void ReportingCreated()
        {
            Data.ReportingsCreated++;
            Data.Save();
        }

        public override bool ShouldShowRatingPopup()
        {
            if (!base.ShouldShowRatingPopup())
                return false;

            return true;
        }

        protected override int ComputeScore()
        {
            // For example, 35 opened, 10 actions and 5 created gives 20 + 10 + 5 = 35, below the
            // minimum of 50.
            return Math.Min(Data.ReportsOpened, 20) + Data.ReportActionsTaken + Data.ReportingsCreated;
        }
    }

    public class HelpDeskAppRaterData : AppRaterData
    {
        public int ReportingsCreated { get; set; }
    }
}
