// Stand-in for the FFImageLoading.Forms package: the cached image view, a Xamarin.Forms Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : Xamarin.Forms.Image
	{
		public static bool FixedAndroidMotionEventHandler { get; set; }

		public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
		public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

		public bool DownsampleToViewSize
		{
			get => (bool)GetValue(DownsampleToViewSizeProperty);
			set => SetValue(DownsampleToViewSizeProperty, value);
		}

		public bool FadeAnimationEnabled
		{
			get => (bool)GetValue(FadeAnimationEnabledProperty);
			set => SetValue(FadeAnimationEnabledProperty, value);
		}
	}
}
