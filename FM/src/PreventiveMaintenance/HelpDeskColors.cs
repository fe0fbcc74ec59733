/*
 * Holds three fixed colours; TransparentGray is black at half opacity.
 */
using Xamarin.Forms;

namespace FM.PreventiveMaintenance
{
    /// <summary>Colours of the help-desk pages.</summary>
    public static class HelpDeskColors
    {
        public static readonly Color BlueColor = Color.FromHex("#1F6FB2");
        public static readonly Color LightGray = Color.FromHex("#EEEEEE");
        public static readonly Color TransparentGray = Color.FromRgba(0, 0, 0, 0.5);
    }
}
