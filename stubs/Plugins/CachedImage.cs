// Stand-in for the FFImageLoading.Forms package: the cached image view, a Xamarin.Forms Image.
namespace FFImageLoading.Forms
{
	public class CachedImage : Xamarin.Forms.Image
	{
		public static bool FixedAndroidMotionEventHandler { get; set; }

		public bool DownsampleToViewSize { get; set; }

		public bool FadeAnimationEnabled { get; set; }
	}
}
