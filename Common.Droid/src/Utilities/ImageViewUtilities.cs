using System;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Common.Caching;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Uri = Android.Net.Uri;

namespace Common.Droid.Utilities
{
    public static class ImageViewUtilities
    {
        /// <summary>
        /// Sets ImageView ImageBitmap from a file path. This function is completely async.
        /// </summary>
        /// <param name="imageView">Image view.</param>
        /// <param name="filePath">File path.</param>
        public static async void SetImageFromFilePath(this ImageView imageView, String filePath)
        {
            var bitmap = await BitmapFactory.DecodeFileAsync(filePath);
            Device.BeginInvokeOnMainThread(() =>
            {
                imageView.SetImageBitmap(bitmap);
            });
        }

        /// <summary>
        /// Sets ImageView ImageBitmap from byte[]. This function is completely async.
        /// </summary>
        /// <param name="imageView">Image view.</param>
        /// <param name="imageBytes">Image bytes. Eg. from PDF page</param>
        public static async void SetImageFromBytes(this ImageView imageView, byte[] imageBytes)
        {
            var bitmap = await BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, imageBytes.Length);
            Device.BeginInvokeOnMainThread(() =>
            {
                imageView.SetImageBitmap(bitmap);
            });
        }

        /// <summary>
        /// Sets the ImageView ImageBitmap from file/url path and saving the file/url into DataCache before. This function doesnt load the bitmap on the main thread.
        /// </summary>
        /// <param name="imageView">Image view.</param>
        /// <param name="imageUriPath">Image Uri path.</param>
        /// <param name="completed">After the image gets loaded</param>
        public static void SetImageBitmapFromDataCache(this ImageView imageView, String imageUriPath, Action completed = null, Action<Exception> failed = null)
        {
            var localPath = imageUriPath;

            if (!Common.Utilities.Utilities.IsLocalPath(localPath))
            {
                DataCache.Instance.GetOrDownload(localPath, error: (e) =>
                {
                    failed?.Invoke(e);
                }, callback: (res) =>
                {
                    var imageBytes = res.GetBytes();
                    SetImageAndNotify(imageView, () => BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, imageBytes.Length), completed);
                });
            }
            else
            {
                SetImageAndNotify(imageView, () => BitmapFactory.DecodeFileAsync(localPath), completed);
            }
		}

		private static async void SetImageAndNotify(ImageView imageView, Func<System.Threading.Tasks.Task<Bitmap>> decode, Action completed)
		{
			var bitmap = await decode();
			Device.BeginInvokeOnMainThread(() =>
			{
				imageView.SetImageBitmap(bitmap);
				completed?.Invoke();
			});
		}

		/// <summary>
		/// Sets the tint color of an imageview
		/// </summary>
		/// <param name="imageView">The imageview to tint</param>
		/// <param name="tintColor">The color to use as tints</param>
		public static void SetTintColor(this ImageView imageView, Color tintColor)
		{
			// Transparent color is equal to turning of tint color - which we normally do not want.
			if(tintColor != Color.Transparent)
			{
				var color = new PorterDuffColorFilter(tintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
				imageView.SetColorFilter(color);
			}
		}
    }
}
