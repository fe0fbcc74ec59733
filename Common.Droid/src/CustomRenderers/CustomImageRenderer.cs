/*
 * Extends the image renderer with three attached properties from ImageExtensions: a tint applied
 * as a color filter, a rotation animation and an alpha pulse animation. Each one is applied when
 * the element is set and again when its own property changes, and the tint is also reapplied when
 * the image source changes. Rotation and pulse share the view's single running animation, so
 * turning pulse off falls back to rotation if Rotate is still set.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.Views.Animations;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace Common.Droid.CustomRenderers
{
    public class CustomImageRenderer : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // NOTES:
            // AlphaPulse animation affects the Tint color of the image.
            // Setting Tint to black will then yield a semi transparent black on every pulse.
            // Thus Tint is usually transparent (nothing is visible without tint).
            // DO NOT SET AlphaPulse TO EVERY OVERVIEW WIDE IMAGE !!!!

            SetTint();
            SetRotate();
            SetAlphaPulse();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ImageExtensions.TintColorProperty.PropertyName ||
                e.PropertyName == Image.SourceProperty.PropertyName)
            {
                SetTint();
            }
            else if (e.PropertyName == ImageExtensions.RotateProperty.PropertyName)
            {
                SetRotate();
            }
            else if (e.PropertyName == ImageExtensions.AlphaPulseProperty.PropertyName)
            {
                SetAlphaPulse();
            }
        }


        private void SetTint()
        {
            if (Control == null || Element == null)
                return;

            var tintColor = Element.GetTintColor();
            // Transparent means no tint, so the filter is cleared. SrcIn keeps the image's alpha
            // and replaces its colors with the tint, so a red tint turns every opaque pixel red.
            if (tintColor != Xamarin.Forms.Color.Transparent)
            {
                PorterDuffColorFilter filter = new PorterDuffColorFilter(
                    tintColor.ToAndroid(), 
                    PorterDuff.Mode.SrcIn);
                Control.SetColorFilter(filter);
            }
            else
                Control.ClearColorFilter();
        }

        private void SetRotate()
        {
            if (Control == null || Element == null)
                return;

            var rotate = Element.GetRotate();
            if (rotate)
            {
                // StartAnimation replaces whatever animation is running, so rotation and pulse
                // cannot run together. In OnElementChanged, SetAlphaPulse runs last and its pulse
                // wins when both are set.
                Control.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Layout.image_rotate));
            }
            else
                Control.ClearAnimation();
        }

        private void SetAlphaPulse()
        {
            if (Control == null || Element == null)
                return;

            var alphaPulse = Element.GetAlphaPulse();
            if (alphaPulse)
            {
                Control.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Layout.image_alphapulse));
            }
            else if (Element.GetRotate())
                SetRotate();
            else
                Control.ClearAnimation();
        }
    }
}
