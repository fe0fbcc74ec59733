/*
 * Declares attached properties that XAML or code can set on individual Entry controls: turning off
 * autocorrect and spell checking, showing a clear button, and an iOS border width and color. Each
 * property has a static getter and setter pair, and each getter casts the stored value back to the
 * property's declared type.
 */
using Xamarin.Forms;

namespace Common.Extensions {
    public static class EntryExtensions {
        //BindableProperty for disabling autocorrect and spell checking 
        public static BindableProperty DisableAutoCorrectProperty =
            BindableProperty.CreateAttached("DisableAutoCorrect", typeof(bool), typeof(Entry), false);
        public static bool GetDisableAutoCorrect(BindableObject view) => (bool)view.GetValue(DisableAutoCorrectProperty);
        public static void SetDisableAutoCorrect(BindableObject view, bool value) => view.SetValue(DisableAutoCorrectProperty, value);

        //BindableProperty for adding a clear button for text entries
        public static BindableProperty ShowClearButtonProperty =
            BindableProperty.CreateAttached("ShowClearButton", typeof(bool), typeof(Entry), false);
        public static bool GetShowClearButton(BindableObject view) => (bool)view.GetValue(ShowClearButtonProperty);
        public static void SetShowClearButton(BindableObject view, bool value) => view.SetValue(ShowClearButtonProperty, value);

        //BindableProperties for changing the -styling- of the background of entries on iOS. (In iOS the styling is by nature quite odd)
        public static BindableProperty BorderWidthiOSProperty =
            BindableProperty.CreateAttached("BorderWidthiOS", typeof(float?), typeof(Entry), null);
        /// <summary>
        /// The width is a nullable float with a null default, so a width that was never set can be
        /// told apart from an explicit zero.
        /// </summary>
        public static float? GetBorderWidthiOS(BindableObject view) => (float?)view.GetValue(BorderWidthiOSProperty);
        public static void SetBorderWidthiOS(BindableObject view, float? value) => view.SetValue(BorderWidthiOSProperty, value);

        /// <summary>
        /// Color.Default is the default value, so an unset border color reads as that sentinel
        /// rather than as any concrete color.
        /// </summary>
        public static BindableProperty BorderColoriOSProperty =
            BindableProperty.CreateAttached("BorderColoriOS", typeof(Color), typeof(Entry), Color.Default);
        public static Color GetBorderColoriOS(BindableObject view) => (Color)view.GetValue(BorderColoriOSProperty);
        public static void SetBorderColoriOS(BindableObject view, Color value) => view.SetValue(BorderColoriOSProperty, value);
    }
}
