/*
 * Two layout directions for a bottom bar: left-to-right or right-to-left.
 */
using Xamarin.Forms;

namespace Common.Extensions
{
    public enum BottombarOrientation {LeftToRight, RightToLeft };
}
