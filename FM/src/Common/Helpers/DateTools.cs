/*
 * Calendar-day helpers: one shifts a date by whole days and keeps its clock time, the other counts
 * whole days between two dates and ignores their times.
 */
using System;

namespace FM.Common.Helpers
{
    public class DateTools
    {
        public static DateTime AddDaysKeepTimeOfDay(DateTime input, int daysToAdd)
        {
            DateTime timeNormalized = new DateTime(input.Year, input.Month, input.Day, 12, 0, 0, 0, DateTimeKind.Unspecified).AddDays(daysToAdd);
            return new DateTime(timeNormalized.Year, timeNormalized.Month, timeNormalized.Day, input.Hour, input.Minute, input.Second, input.Millisecond);
        }
        public static int GetDateDifferenceInDays(DateTime input1, DateTime input2)
        {
            var date1 = new DateTime(input1.Year, input1.Month, input1.Day, 0, 0, 0);
            // Midnight against noon makes the tick gap N days plus half a day, so Floor gives N in
            // either order. Jan 1 to Jan 3 gives 2.5, so 2. Jan 1 to Dec 31 gives -0.5, so -1.
            var date2 = new DateTime(input2.Year, input2.Month, input2.Day, 12, 0, 0);

            long ticksDelta = date2.Ticks - date1.Ticks;
            return (int)Math.Floor(ticksDelta / (double)TimeSpan.TicksPerDay);
        }
    }
}
