/*
 * Android setup and unit helpers for a Xamarin.Forms app. CommonInit starts several renderers and
 * the popup library. It also stores screen density, cache path and ActivityManager in statics that
 * other code reads later. The other methods map image file names to drawable IDs, convert colors,
 * and turn dp and sp into pixels.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Common.Droid.CustomRenderers;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Math = System.Math;

using CarouselViewRenderer = CarouselView.FormsPlugin.Android.CarouselViewRenderer;

namespace Common.Droid.Utils
{
	public static class CommonUtils
	{
		/// <summary>
		/// Stays 1.0 until CommonInit runs; the GL renderer scales line widths by it.
		/// </summary>
		public static float PixelDensity = 1.0f;
		public static ActivityManager ActivityManager;
		public static string CachePath;

		/// <summary>
		/// Until this runs, PixelDensity keeps its default and CachePath and ActivityManager are
		/// null.
		/// </summary>
		public static void CommonInit(Activity mainActivity, Bundle bundle)
		{
			// Init libs files
			FFImageLoading.Forms.Droid.CachedImageRenderer.Init(null);
			FloatingActionButtonRenderer.Init();
			CarouselViewRenderer.Init();
			PullToRefreshLayoutRenderer.Init();
			Popup.Init(mainActivity, bundle);

			// Get screen density
			DisplayMetrics metrics = new DisplayMetrics();
			mainActivity.WindowManager.DefaultDisplay.GetMetrics(metrics);
			PixelDensity = metrics.Density;

			// Get Cache folder and setup ActivityManager
			CachePath = mainActivity.BaseContext.CacheDir.AbsolutePath;
			ActivityManager = mainActivity.BaseContext.GetSystemService(Context.ActivityService) as ActivityManager;
		}

		public static int GetResourceIdFromImageSource(this FileImageSource source)
		{
            return source?.File == null ? 0 : GetResourceIdFromImageString(source.File);
		}

        public static int GetResourceIdFromImageString(string fileName)
        {
            // Every ".png" is removed, not just a trailing one. The rest is looked up as a static
            // field of Resource.Drawable by reflection, e.g. "icon.png" reads the field "icon".
            var imageName = fileName.Replace(".png", "");

            var fi = typeof(Resource.Drawable).GetField(imageName);

            if (fi != null) {
                return (int) fi.GetValue(null);
            }

            // No matching field yields 0, the same value returned for a null source.
            return 0;
        }
        /// <summary>
        /// Translates Xamarin Color to Android Color
        /// </summary>
        /// <returns>Android Color.</returns>
        /// <param name="xColor">Xamarin Color.</param>
        public static Color XamarinColorToAndroidColor(this Xamarin.Forms.Color xColor)
		{
			// Components in 0..1 are scaled to 0..255, and negative components are clamped to 0.
			var c = new Color((int)Math.Max(0.0, xColor.R * 255.0), (int)Math.Max(0.0, xColor.G * 255.0),
			(int)Math.Max(0.0, xColor.B * 255.0), (int)Math.Max(0.0, (xColor.A * 255.0)));
			return c;

		}

		public static Xamarin.Forms.Color ToUIColor(Xamarin.Forms.Color input)
		{
			// Truncates each component to a whole 0..255 step, e.g. 0.5 becomes 127, then 127/255.
			return Xamarin.Forms.Color.FromRgba((int)(255.0 * input.R), (int)(255.0 * input.G), (int)(255.0 * input.B), (int)(255.0 * input.A));
		}

		public static float GetDpSize()
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Application.Context.Resources.DisplayMetrics);
		}

		public static float GetSpSize()
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Sp, 1, Application.Context.Resources.DisplayMetrics);
		}

		public static int PixelsFromDp(int dpSize)
		{
			// Truncates toward zero, e.g. 3 dp at 1.5 pixels per dp gives 4.5, returned as 4.
			return (int)PixelsFromDp((float) dpSize);
		}

        public static float PixelsFromDp(float dpSize) {
          return dpSize * GetDpSize();
        }

		/// <summary>
		/// Despite the parameter name, this uses the sp scale, which follows the user's font size,
		/// and truncates like PixelsFromDp.
		/// </summary>
		public static int PixelsFromSp(int dpSize)
		{
            return (int)(dpSize * GetSpSize());
        }

        public static SurfaceOrientation GetDeviceOrientation() {
            //Fetch Orientation of the Device
            var display = Forms.Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay;
            // Rotation of the default display, taken from the window service of the Forms context.
            return display.Rotation;
        }
    }
}
