/*
 * Renders a BorderlessImageButton as the custom native BorderlessImageButton_Android layout. It
 * creates the native view when an element is attached. Native clicks are routed to the element's
 * Command, and every property change of the element is pushed back into the native view.
 */
using Common.Controls;
using Common.Droid.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Common.Droid.CustomRenderers
{
	public class BorderlessImageButtonRenderer : ViewRenderer<BorderlessImageButton, BorderlessImageButton_Android>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<BorderlessImageButton> e)
		{
			base.OnElementChanged(e);

			// The handler is detached from the old native control so that a replaced element no
			// longer fires the previous element's command.
			if (e.OldElement != null)
			{
				Control.Click -= Control_Clicked;
			}

			if (e.NewElement != null)
			{
				// A fresh native view is built for each new element, because the constructor picks
				// its layout from whether that element has an image.
				var view = new BorderlessImageButton_Android(Context, e.NewElement);
				SetNativeControl(view);
				Control.Click += Control_Clicked;
				view.Update(e.NewElement);
			}
		}

		private void Control_Clicked(object sender, System.EventArgs e)
		{
			// The command gets a null parameter, and nothing runs when Command is unset.
			Element.Command?.Execute(null);
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The whole view is refreshed for any property change, not only for Text, TextColor or
			// Image, before the base renderer handles the change.
			Control.Update(Element);
			base.OnElementPropertyChanged(sender, e);
		}
	}
}
