/*
 * Declares an attached Button property with a getter and setter. Its default is true, so a button
 * that never sets the property reads as overriding its text color.
 */
using Xamarin.Forms;

namespace Common.Extensions {
    public class ButtonExtensions {
        public static BindableProperty OverrideTextColorProperty =
            BindableProperty.CreateAttached("OverrideTextColor", typeof(bool), typeof(Button), true);
        public static bool GetOverrideTextColor(BindableObject view) => (bool)view.GetValue(OverrideTextColorProperty);
        public static void SetOverrideTextColor(BindableObject view, bool value) => view.SetValue(OverrideTextColorProperty, value);
    }
}
