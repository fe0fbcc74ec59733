/*
 * Declares an attached cell accessory property that defaults to none, and a helper that maps a
 * selected flag to a checkmark accessory or to none.
 */
using Xamarin.Forms;

namespace Common.Extensions {
    public static class CellExtensions {
        public static BindableProperty AccessoryProperty =
            BindableProperty.CreateAttached("Accessory", typeof(AccessoryType), typeof(Cell), AccessoryType.None);

        public static AccessoryType BoolToCheckmark(bool selected) {
            return selected ? AccessoryType.Checkmark : AccessoryType.None;
        }
    }
}
