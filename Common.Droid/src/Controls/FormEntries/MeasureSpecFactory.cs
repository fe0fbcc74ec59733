/*
 * Helpers for Android measure specs: GetSize clears the top two mode bits to leave the size, and
 * MakeMeasureSpec adds the mode to the size.
 */
using Android.Views;

namespace Common.Droid.Controls.FormEntries
{
    public static class MeasureSpecFactory
    {
        public static int GetSize(int measureSpec)
        {
            const int ModeMask = 3 << 30;

            return (measureSpec & ~ModeMask);
        }

        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return (int)(size + mode);
        }
    }
}
