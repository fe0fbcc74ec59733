/*
 * Clips a PopupFrame's drawing to a rounded rectangle, with the corner radius taken from the
 * element in density-independent pixels. The radius is set once, when the element is first
 * attached. The clip path is rebuilt on each size change, and Draw applies it around the base
 * drawing.
 */
using Common.Controls;
using Common.Droid.CustomRenderers;
using Android.Util;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Graphics;

namespace Common.Droid.CustomRenderers
{
    public class PopupFrameRenderer : VisualElementRenderer<Frame>
    {
        private float cornerRadius;
        private RectF bounds;
        private Android.Graphics.Path path;

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                return;

            var element = (PopupFrame)Element;
            // Converts dp to pixels; for example, 8 dp at a density of 2.0 gives a 16 px radius.
            // The cast requires the element to be a PopupFrame.
            cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, element.CornerRadius, Context.Resources.DisplayMetrics);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            if (w != oldw || h != oldh)
            {
                bounds = new RectF(0, 0, w, h);
            }

            path = new Android.Graphics.Path();
            path.Reset();
            path.AddRoundRect(bounds, cornerRadius, cornerRadius, Android.Graphics.Path.Direction.Cw);
            path.Close();
        }

        public override void Draw(Canvas canvas)
        {
            canvas.Save();
            // Save and Restore keep the clip from affecting anything drawn after this view.
            canvas.ClipPath(path);

            base.Draw(canvas);

            canvas.Restore();
        }
    }
}
