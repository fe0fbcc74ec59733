/*
 * Native Android view for BorderlessImageButton. It is a RelativeLayout that inflates either a
 * text-only layout or an image layout. It then fills a label and an icon from the Forms element.
 * The layout is fixed at construction, and Update only writes into whichever of the two views that
 * layout actually contains.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Utils;
using System;
using Xamarin.Forms;

namespace Common.Droid.CustomRenderers
{
	public class BorderlessImageButton_Android : Android.Widget.RelativeLayout
	{
		#region Constructors
		public BorderlessImageButton_Android(Context context, BorderlessImageButton button) : base(context)
		{
			// The text layout is used when the button has no Image, and the image layout
			// otherwise. Changing Image later does not switch layouts.
			var layout = button.Image == null ? Resource.Layout.borderless_text_button : Resource.Layout.borderless_image_button;
			Inflate(base.Context, layout, this);

			// FindViewById yields null when the inflated layout has no view with that id, which is
			// why Update checks both fields.
			ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
			tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
			Clickable = true;
		}
		#endregion

		#region Fields
		private ImageView ivIcon;
		private TextView tvLabel;
		#endregion

		public void Update(BorderlessImageButton button)
		{
			// The label is optional, so a layout without tvLabel just skips the text settings.
			if (tvLabel != null)
			{
				tvLabel.Text = button.Text;
				tvLabel.SetTextColor(button.TextColor.XamarinColorToAndroidColor());
				// Blank or whitespace-only text collapses the label with Gone, so it takes no
				// space and the icon can sit alone.
				tvLabel.Visibility = String.IsNullOrWhiteSpace(button.Text) ? ViewStates.Gone : ViewStates.Visible;
			}

			if (ivIcon != null)
			{
				// The image source is resolved to an Android drawable resource id through a
				// project extension method.
				ivIcon.SetImageResource(button.Image.GetResourceIdFromImageSource());
			}
		}
	}
}
