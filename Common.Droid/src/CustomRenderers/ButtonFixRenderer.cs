/*
 * Extends the Forms button renderer so that the images drawn beside a button's text are tinted
 * with the button's text color. The tint is applied when the element is attached and again
 * whenever TextColor changes.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Button = Xamarin.Forms.Button;

namespace Common.Droid.CustomRenderers
{
	//Work around for https://bugzilla.xamarin.com/show_bug.cgi?id=45506
	public class ButtonFixRenderer : ButtonRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);
			SetTint();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			//must also set if your font settings change
			if (e.PropertyName == Button.TextColorProperty.PropertyName)
			{
				// Other property changes leave the existing tint in place.
				SetTint();
			}
		}

		private void SetTint()
		{
			// Either value can be null while the renderer is being attached or torn down.
			if (Control == null || Element == null)
				return;

			Color tintColor = Element.TextColor;

			// With the default text color there is no concrete color to tint with, so the
			// drawables keep their own colors.
			if (tintColor != Color.Default)
			{
				var tintFilter = new PorterDuffColorFilter(tintColor.ToAndroid(), PorterDuff.Mode.SrcIn);

				foreach (Drawable drawable in Control.GetCompoundDrawables())
				{
					if (drawable != null)
					{
						// Compound drawables can be shared through the same resource, and Mutate
						// gives this button its own copy so the filter does not recolor other
						// buttons. Null entries stand for empty sides among left, top, right and
						// bottom.
						drawable.Mutate().SetColorFilter(tintFilter);
					}
				}
			}
		}
	}
}
