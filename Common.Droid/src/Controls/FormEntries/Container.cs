/*
 * Hosts one Xamarin.Forms renderer inside a native Android view group. Setting Child swaps the
 * hosted native view. OnMeasure asks the Forms element for its height at the available width, lays
 * the element out in that box, then measures the native view at that exact pixel size. OnLayout
 * only tells the renderer to update its layout, and with no child the container measures as zero
 * by zero.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using Android.Views;

namespace Common.Droid.Controls.FormEntries
{
    public class Container : ViewGroup
    {
        /// <summary>
        /// The hosted renderer; its ViewGroup is the only native child this container adds.
        /// </summary>
        IVisualElementRenderer _child;

        public Container(Context context) : base(context)
        {
        }

        public IVisualElementRenderer Child
        {
            // Removes the old renderer's view before adding the new one, so at most one child view
            // is attached; assigning null just detaches.
            set
            {
                if (_child != null)
                    RemoveView(_child.ViewGroup);
                _child = value;
                if (value != null)
                    AddView(value.ViewGroup);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (_child == null)
                return;
            _child.UpdateLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_child == null)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            var context = Context;

            // Forms measures in device-independent units, so the pixel width from the spec is
            // converted first; height is left unbounded so the element reports its natural height.
            var width = (int)context.FromPixels(MeasureSpecFactory.GetSize(widthMeasureSpec));

            var request = _child.Element.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins);
            // Places the element at the origin with the measured height, so its Forms bounds match
            // the box the native view is given next.
            Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_child.Element, new Rectangle(0, 0, width, request.Request.Height));

            // Both sizes go back to pixels as exact specs; for example, 360 units at a density of
            // 2 becomes an exact 720 px spec.
            var realWidth = MeasureSpecFactory.MakeMeasureSpec((int)context.ToPixels(width), MeasureSpecMode.Exactly);
            var realHeight = MeasureSpecFactory.MakeMeasureSpec((int)context.ToPixels(request.Request.Height), MeasureSpecMode.Exactly);

            _child.ViewGroup.Measure(realWidth, realHeight);

            SetMeasuredDimension(realWidth, realHeight);
        }
    }
}
