/*
 * Wraps a SegmentedControl element in a native SegmentedControl_Android, which is built from the
 * element itself.
 */
using System.ComponentModel;
using Android.Content;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Common.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
	public class SegmentedControlRenderer : ViewRenderer<Common.Controls.SegmentedControl, SegmentedControl_Android>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
		{
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var control = new SegmentedControl_Android(Context, e.NewElement);
                SetNativeControl(control);
            }
		}

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A Children change rebuilds the native options. After any property change, the native
            // selection is reset from SelectedOptionID, so it follows the element no matter which
            // property changed.
            if (e.PropertyName == "Children")
                Control?.UpdateChildren();

			if (Control != null && Element != null)
				Control.SetSelection(Element.SelectedOptionID);
        }
    }
}
