/*
 * Holds a duration form entry in a cell that has no view content of its own.
 */
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class TimeDurationCell : ViewCell
    {
        public TimeDurationFormEntry Entry;

        public TimeDurationCell(TimeDurationFormEntry entry)
        {
            Entry = entry;
        }
    }
}
