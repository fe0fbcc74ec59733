/*
 * The screen's orientation; Default is another name for Unknown.
 */
using Xamarin.Forms;

namespace Common.Views
{
    public enum ScreenOrientation { Unknown, Portrait, Landscape, Default = Unknown }
}
