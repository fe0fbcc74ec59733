/*
 * Applies a text shadow to an Android TextView. The radius, offset and color come from the shared
 * Common.TextShadowEffect attached to the same element. Nothing happens if the control is not a
 * TextView or no such effect is attached.
 */
using System;
using System.Linq;
using Android.Widget;
using Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

namespace Common.Droid.Effects
{
    internal class TextShadowEffect : PlatformEffect
    {

        protected override void OnAttached()
        {
            try
            {


                var target = Control as TextView;

                if (target != null)
                {

                    // The settings live on the cross-platform effect instance in the element's
                    // Effects list. The first matching entry is used, so a second TextShadowEffect
                    // on the same element is ignored.
                    var effect = (Common.TextShadowEffect)base.Element.Effects.FirstOrDefault(e => e is Common.TextShadowEffect);

                    if (effect != null)
                    {
                        float radius = effect.Radius;
                        float dx = effect.DistanceX;
                        float dy = effect.DistanceY;
                        Android.Graphics.Color color = effect.Color.ToAndroid();

                        // SetShadowLayer takes a blur radius, an x and y offset in pixels, and a
                        // native color. That is why the Forms color is converted with ToAndroid
                        // first.
                        target.SetShadowLayer(radius, dx, dy, color);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnDetached()
        {
        }
    }
}
