/*
 * Formats an optional 2D position as "X, Y" using invariant-culture numbers, and returns an empty
 * string when no position is set.
 */
using Calbedex.Shared.Geometry2D;

namespace FM.Common.Helpers
{
    public static class FMUtilities
    {
        public static string GetPositionString(Double2? selectedPosition)
        {
            if (!selectedPosition.HasValue)
            {
                return "";
            }

            // Both coordinates are cut to 8 characters only when both print at 9 or more. If just
            // one is long, both are shown in full. Example: 12345.6789 becomes 12345.67.
            if (selectedPosition.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture).Length >= 9)
                    if (selectedPosition.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture).Length >= 9)
                        return selectedPosition.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture).Substring(0, 8) + ", " + selectedPosition.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture).Substring(0, 8);
            return selectedPosition.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + selectedPosition.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
