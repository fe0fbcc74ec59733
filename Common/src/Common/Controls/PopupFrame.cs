/*
 * The rounded frame of a popup page. FullScreen makes it fill the page with square corners;
 * otherwise it keeps a margin, and with DynamicSize it is only as high as its content, centred.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class PopupFrame : Frame
	{
		public static readonly BindableProperty DynamicSizeProperty = BindableProperty.Create(nameof(DynamicSize), typeof(bool), typeof(PopupFrame), false, propertyChanged: OnLayoutChanged);
		public bool DynamicSize
		{
			get { return (bool)GetValue(DynamicSizeProperty); }
			set { SetValue(DynamicSizeProperty, value); }
		}

		public static readonly BindableProperty FullScreenProperty = BindableProperty.Create(nameof(FullScreen), typeof(bool), typeof(PopupFrame), false, propertyChanged: OnLayoutChanged);
		public bool FullScreen
		{
			get { return (bool)GetValue(FullScreenProperty); }
			set { SetValue(FullScreenProperty, value); }
		}

		public PopupFrame()
		{
			Padding = 0;
			HasShadow = false;
			IsClippedToBounds = true;
			UpdateLayout();
		}

		static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((PopupFrame)bindable).UpdateLayout();
		}

		void UpdateLayout()
		{
			Margin = FullScreen ? 0 : 20;
			CornerRadius = FullScreen ? 0 : 8;
			var options = DynamicSize && !FullScreen ? LayoutOptions.Center : LayoutOptions.Fill;
			HorizontalOptions = options;
			VerticalOptions = options;
		}
	}
}
