/*
 * Holds the icon, label, text color and disabled flag for one entry of an action sheet.
 */
using Xamarin.Forms;

namespace Common.Controls
{
    public class ActionSheetItem
    {
        public ImageSource Icon { get; set; }

        public string Label { get; set; }

        public Color Color { get; set; }

        public bool Disabled { get; set; }

        public ActionSheetItem() { }

        public ActionSheetItem(string label, ImageSource icon, bool disabled = false)
        {
            this.Label = label;
            this.Icon = icon;
            // The color follows the flag: light gray when disabled, dim gray otherwise.
            this.Color = disabled ? Color.LightGray : Color.DimGray;
            this.Disabled = disabled;
        }
    }
}
