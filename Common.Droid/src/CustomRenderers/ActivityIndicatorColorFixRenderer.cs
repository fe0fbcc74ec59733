/*
 * Recolors the spinning drawable of an Android activity indicator to the Forms element's color, or
 * to the project's dark green when the element keeps the default color.
 */
using Android.Graphics;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace Common.Droid.CustomRenderers
{

    public class ActivityIndicatorColorFixRenderer :ActivityIndicatorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
        {
            // The base call has to run first because it creates the native progress bar that
            // Control refers to below.
            base.OnElementChanged(e);
            // A null NewElement means the renderer is being detached, so there is nothing to
            // color.
            if (e.NewElement == null)
            {
                return;
            }
            Color color = e.NewElement.Color;
            // Color.Default is a sentinel value rather than a real color, so it cannot be
            // converted for Android and is swapped for the fixed dark green.
            if (color == Color.Default)
            {
                color = CalbedexUtil.CalbedexDarkGreenColor;
            }
            // SrcIn keeps the drawable's own alpha shape and replaces every visible pixel's color,
            // so the spinner outline stays the same. This runs only when an element is attached.
            Control.IndeterminateDrawable.SetColorFilter(color.ToAndroid(), PorterDuff.Mode.SrcIn);
        }
    }
}
