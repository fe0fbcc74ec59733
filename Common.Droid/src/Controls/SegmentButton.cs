/*
 * Renders one option of a SegmentedControl as a radio button inside a RadioGroup, showing either
 * an icon or text. The constructor sets the segment's weight from GetSegmentViewWeight, picks a
 * background by the option's position among the control's children, and hides the radio circle.
 * Toggle adds optional deselection, and OnMeasure centers segments that show only an icon.
 */
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Widget;
using Common.Controls;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace Common.Droid.Controls
{
    public sealed class SegmentButton : RadioButton
    {
        private readonly SegmentedControlOption segmentedControlOption;
        private readonly SegmentedControl segmentedControl;

        public SegmentButton(SegmentedControl control, SegmentedControlOption option, Context context)
            : base(context)
        {
            segmentedControl = control;
            segmentedControlOption = option;
            // A width of 0 with a weight lets the RadioGroup share its width among the segments in
            // proportion to their weights.
            LayoutParameters = new RadioGroup.LayoutParams(0, Android.Views.ViewGroup.LayoutParams.MatchParent, GetSegmentViewWeight(segmentedControl, segmentedControlOption));
            Gravity = Android.Views.GravityFlags.Center;
            SetButtonDrawable(Android.Resource.Color.Transparent);

            if (!string.IsNullOrEmpty(segmentedControlOption.Icon))
            {
                var resourceIdFromName = ResourceManager.GetDrawableByName(segmentedControlOption.Icon);
                var drawable = ContextCompat.GetDrawable(Context, resourceIdFromName);
                drawable.SetBounds(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);
                SetCompoundDrawables(drawable, null, null, null);
                Text = null;
            }
            else
            {
                Text = segmentedControlOption.Text;
            }

            var isFirst = segmentedControl.Children.FirstOrDefault() == option;
            var isLast = segmentedControl.Children.LastOrDefault() == option;
            var isOnlyChild = segmentedControl.Children.Count() == 1;
            // The only-child test runs first because a single option is both first and last.
            if (isOnlyChild) {
				SetBackgroundResource(Resource.Drawable.segmented_control_onlychild_background);
			} else if (isFirst) {
				SetBackgroundResource(Resource.Drawable.segmented_control_first_background);
			} else if(isLast) {
				SetBackgroundResource(Resource.Drawable.segmented_control_last_background);
			} else {
				SetBackgroundResource(Resource.Drawable.segmented_control_background);
			}
        }

        public override void Toggle()
        {
            // A plain RadioButton only checks itself on toggle and never unchecks; when the
            // control is deselectable, tapping the checked segment clears the whole group instead.
            if(segmentedControl.IsDeselectable == false)
            {
                base.Toggle();
            }
            else
            {
                if (Checked)
                {
                    (Parent as RadioGroup)?.ClearCheck();
                }
                else
                {
                    Checked = true;
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var size = View.MeasureSpec.GetSize(widthMeasureSpec);

            var drawable = GetCompoundDrawables().FirstOrDefault();
            if (string.IsNullOrWhiteSpace(Text) && drawable != null)
            {
                // Left padding centers the icon in the measured width; for example, a width of 200
                // with a 48-pixel icon gives padding 76. Only the left drawable is ever set, so
                // the first compound drawable is the icon.
                var padding = (size - drawable.IntrinsicWidth) / 2;
                SetPadding(padding, 0, 0, 0);
            }
        }

        public static float GetSegmentViewWeight(SegmentedControl segmentedControl, SegmentedControlOption segmentOption)
        {
            //overriding ApportionsSegmentWidthsByContent always set a weight to 1.
            if (segmentedControl.ApportionsSegmentWidthsByContent == false || !string.IsNullOrWhiteSpace(segmentOption.Icon))
            {
                return 1;
            }

            // Icon options count as 0 in the sum and already got weight 1 above; for text options
            // "A" and "Long" the sum is 5, which gives weights 0.2 and 0.8.
            var sumOfAllTextLengths = (float)segmentedControl.Children.Sum(x => string.IsNullOrWhiteSpace(x.Icon) ? x.Text.Length : 0);
            var weight = segmentOption.Text.Length / sumOfAllTextLengths;
            return weight;
        }
    }
}
