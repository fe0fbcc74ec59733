/*
 * A button drawn as a frame holding an image and a title, side by side or one above the other. A
 * tap runs ButtonCommand and raises ButtonClicked; a view under the button (a map, a 3D view) asks
 * TapAlreadyConsumed to ignore the same tap. With DoOpacityHighlighting the button dims while it is
 * held down. The image is tinted through ImageExtensions.TintColor.
 */
using System;
using System.Windows.Input;
using Common.Extensions;
using Common.Utilities;
using MR.Gestures;
using Xamarin.Forms;

namespace Common.Controls
{
	public class FrameButton : MR.Gestures.Frame
	{
		/// <summary>Taps on a view under a button within this time of a button tap belong to that tap.</summary>
		static readonly TimeSpan TapConsumedTime = TimeSpan.FromMilliseconds(300);
		/// <summary>
		/// Shared by every FrameButton: UTC time of the latest tap on any enabled one; MinValue
		/// until the first, so TapAlreadyConsumed starts false.
		/// </summary>
		static DateTime lastButtonTap = DateTime.MinValue;

		readonly Xamarin.Forms.StackLayout stack;
		readonly Xamarin.Forms.Image image;
		readonly Label titleLabel;

		public event EventHandler ButtonClicked;

		public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(FrameButton), null, propertyChanged: OnContentChanged);
		public ImageSource Image
		{
			get { return (ImageSource)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FrameButton), null, propertyChanged: OnContentChanged);
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(FrameButton), Color.Default, propertyChanged: OnContentChanged);
		public Color TitleColor
		{
			get { return (Color)GetValue(TitleColorProperty); }
			set { SetValue(TitleColorProperty, value); }
		}

		public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(FrameButton), -1d, propertyChanged: OnContentChanged);
		[TypeConverter(typeof(FontSizeConverter))]
		public double TitleFontSize
		{
			get { return (double)GetValue(TitleFontSizeProperty); }
			set { SetValue(TitleFontSizeProperty, value); }
		}

		public static readonly BindableProperty TitleFontAttributesProperty = BindableProperty.Create(nameof(TitleFontAttributes), typeof(FontAttributes), typeof(FrameButton), FontAttributes.None, propertyChanged: OnContentChanged);
		public FontAttributes TitleFontAttributes
		{
			get { return (FontAttributes)GetValue(TitleFontAttributesProperty); }
			set { SetValue(TitleFontAttributesProperty, value); }
		}

		public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(FrameButton), LineBreakMode.WordWrap, propertyChanged: OnContentChanged);
		public LineBreakMode LineBreakMode
		{
			get { return (LineBreakMode)GetValue(LineBreakModeProperty); }
			set { SetValue(LineBreakModeProperty, value); }
		}

		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(FrameButton), Color.Transparent, propertyChanged: OnContentChanged);
		public Color TintColor
		{
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(FrameButton), StackOrientation.Vertical, propertyChanged: OnContentChanged);
		public StackOrientation Orientation
		{
			get { return (StackOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(FrameButton), null);
		public ICommand ButtonCommand
		{
			get { return (ICommand)GetValue(ButtonCommandProperty); }
			set { SetValue(ButtonCommandProperty, value); }
		}

		public bool DoOpacityHighlighting { get; set; }

		public FrameButton()
		{
			HasShadow = false;
			BackgroundColor = CalbedexUtil.CalbedexGreenColor;
			Padding = new Thickness(10, 5);
			image = new Xamarin.Forms.Image { Aspect = Aspect.AspectFit, InputTransparent = true };
			titleLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, InputTransparent = true };
			// Image, label and stack are input transparent, so touches reach the frame, whose
			// Down, Up and Tapping gestures drive the button.
			stack = new Xamarin.Forms.StackLayout { Spacing = 5, Padding = 0, InputTransparent = true, Children = { image, titleLabel } };
			Content = stack;
			// Bindable defaults fire no change callback, so the initial values are applied here.
			UpdateContent();

			Down += (s, e) =>
			{
				// Half opacity while held, restored on Up; with DoOpacityHighlighting off Opacity
				// is left alone.
				if (DoOpacityHighlighting)
					Opacity = 0.5;
			};
			Up += (s, e) =>
			{
				if (DoOpacityHighlighting)
					Opacity = 1;
			};
			Tapping += (s, e) => OnTapped();
		}

		/// <summary>Sets the space between the frame and its image and title.</summary>
		public void SetPadding(Thickness padding)
		{
			// This sits inside the frame's own Padding of 10 by 5 set in the constructor, so both
			// apply.
			stack.Padding = padding;
		}

		/// <summary>Whether the tap was already handled by a button above the view it reached.</summary>
		public static bool TapAlreadyConsumed(TapEventArgs e)
		{
			// Compares times only, across all buttons. Example: a button tap at 0 ms and the map's
			// tap at 120 ms gives 120 < 300, so true; at 400 ms, false.
			return DateTime.UtcNow - lastButtonTap < TapConsumedTime;
		}

		void OnTapped()
		{
			// A disabled button records no time and runs nothing, so a view under it still handles
			// the tap.
			if (!IsEnabled)
				return;

			// Stored before the handlers run, so views checking TapAlreadyConsumed during them
			// already see it.
			lastButtonTap = DateTime.UtcNow;
			ButtonClicked?.Invoke(this, EventArgs.Empty);
			// Runs after ButtonClicked, only when a command is set and CanExecute(null) is true,
			// always with a null parameter.
			if (ButtonCommand?.CanExecute(null) == true)
				ButtonCommand.Execute(null);
		}

		static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((FrameButton)bindable).UpdateContent();
		}

		void UpdateContent()
		{
			// Returns while the constructor has not yet built the stack.
			if (stack == null)
				return;

			// Any content property change reapplies all of them.
			stack.Orientation = Orientation;
			image.Source = Image;
			// A missing image or empty title is hidden, so the stack holds only the other part.
			image.IsVisible = Image != null;
			image.SetTintColor(TintColor);
			titleLabel.Text = Title;
			titleLabel.IsVisible = !string.IsNullOrEmpty(Title);
			titleLabel.TextColor = TitleColor;
			titleLabel.FontAttributes = TitleFontAttributes;
			titleLabel.LineBreakMode = LineBreakMode;
			// The default -1 is skipped, keeping the label's own size; only positive sizes are
			// applied, and the size is not reset when set back to -1 or less.
			if (TitleFontSize > 0)
				titleLabel.FontSize = TitleFontSize;
		}
	}
}
