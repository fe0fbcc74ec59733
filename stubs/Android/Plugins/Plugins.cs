// Stand-in for the Android-only parts of the plug-ins: FFImageLoading's renderer, Rg.Plugins.Popup's Android start and back key, and the CarouselView renderer's start.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FFImageLoading.Forms.Droid
{
	public class CachedImageView : ImageView
	{
		public CachedImageView(Context context) : base(context) { }
	}

	public class CachedImageRenderer : ViewRenderer<CachedImage, CachedImageView>
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(bool? enableFastRenderer) => IsInitialized = true;

		[Obsolete]
		public CachedImageRenderer() { }
		public CachedImageRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<CachedImage> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
				SetNativeControl(new CachedImageView(Context));
		}
	}
}

namespace Rg.Plugins.Popup
{
	public static class Popup
	{
		public static Context Context { get; private set; }
		public static bool IsInitialized { get; private set; }

		public static void Init(Context context, Bundle bundle)
		{
			Context = context;
			IsInitialized = true;
		}

		/// <summary>
		/// The back key goes to the top popup, which closes unless it handles the key itself;
		/// with no popup open, the handler runs.
		/// </summary>
		public static bool SendBackPressed(Action backPressedHandler = null)
		{
			var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
			if (top == null)
			{
				backPressedHandler?.Invoke();
				return false;
			}
			if (!top.SendBackButtonPressed())
				Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PopAsync());
			return true;
		}
	}
}

namespace CarouselView.FormsPlugin.Android
{
	public class CarouselViewRenderer
	{
		public static void Init() { }
	}
}
