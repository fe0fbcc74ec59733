/*
 * Declares attached Image properties for a tint color, a rotate flag and an alpha-pulse flag, each
 * with a static getter and setter pair. Tint defaults to Transparent, and both flags default to
 * false.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace Common.Extensions {
    /// <summary>
    /// Image extensions that implements
    /// 1. Tinting of Image
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ImageExtensions {
        #region BindableProperties

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(Image), Color.Transparent);

        public static readonly BindableProperty RotateProperty =
            BindableProperty.CreateAttached("Rotate", typeof(bool), typeof(Image), false);

        /// <summary>
        /// Property for pulsing the alpha of an image
        /// </summary>
        public static readonly BindableProperty AlphaPulseProperty =
            BindableProperty.CreateAttached("AlphaPulse", typeof(bool), typeof(Image), false);

        #endregion


        #region BindableProperty Helpers/Getter/Setter 

        public static Color GetTintColor(this BindableObject view) => (Color)view.GetValue(TintColorProperty);
        public static void SetTintColor(this BindableObject view, Color value) => view.SetValue(TintColorProperty, value);

        public static bool GetRotate(this BindableObject view) => (bool)view.GetValue(RotateProperty);
        public static void SetRotate(BindableObject view, bool value) {
            // The current value is read first, and the method returns without calling SetValue
            // when the value already matches, so setting true twice writes only once.
            if (value == GetRotate(view)) return;

            view.SetValue(RotateProperty, value);
        }

        public static bool GetAlphaPulse(this BindableObject view) => (bool)view.GetValue(AlphaPulseProperty);
        public static void SetAlphaPulse(BindableObject view, bool value) => view.SetValue(AlphaPulseProperty, value);


        #endregion
    }
}
