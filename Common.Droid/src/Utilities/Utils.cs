/*
 * Android view and content helpers. They convert dp to pixels using system display metrics and set
 * view margins. They also copy a content URI's data into the app cache folder, using the name the
 * content provider reports.
 */
using Android;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Util;
using Android.Content.Res;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Common.DependencyServices;
using Math = System.Math;
using Uri = Android.Net.Uri;
namespace Common.Droid.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Converts density independent pixels to Android pixels.
        /// </summary>
        public static double GetDensityIndependentPixels(double dp)
        {
            // Multiplies by the system display density, e.g. 10 dp at density 2.0 gives 20 pixels.
            return  dp * Android.Content.Res.Resources.System.DisplayMetrics.Density;
        }

        /// <summary>
        /// Sets the margins.
        /// </summary>
        /// <param name="v">The view</param>
        /// <param name="margin">The margin value</param>
        public static void SetMargins(this View v, int margin)
        {
            SetMargins(v, margin, margin, margin, margin);
        }

        /// <summary>
        /// Sets the margins.
        /// </summary>
        /// <param name="v">The view</param>
        /// <param name="l">The left margin</param>
        /// <param name="t">The top margin</param>
        /// <param name="r">The right margin</param>
        /// <param name="b">The bottom margin</param>
        public static void SetMargins(this View v, int l, int t, int r, int b)
        {
            // Only views whose layout parameters carry margins change; a null view or any other
            // parameter type is ignored. RequestLayout applies the new margins.
            if (v?.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams)
            {
                layoutParams.SetMargins(l, t, r, b);
                v.RequestLayout();
            }
        }

        /// <summary>
        /// Returns the path of the copy, or null when the provider gives no usable name.
        /// </summary>
        public static string CopyFileFromUri(Uri uri)
        {
            var fileName = GetFileName(uri);
            if (fileName != null)
                fileName = System.IO.Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                return null;
            var fullPath = DependencyServiceFactory.FileSystem.CacheFolderPath + "/" + fileName;
            
            using (var inputStream = Application.Context.ContentResolver.OpenInputStream(uri))
                DependencyServiceFactory.FileSystem.WriteStream(fullPath, inputStream);

            return fullPath;
        }

        /// <summary>
        /// Returns the display name from the first row, or null when there is no cursor or no row;
        /// the cursor is closed either way.
        /// </summary>
        static string GetFileName(Uri uri)
        {
            var contentResolver = Application.Context.ContentResolver;
            var cursor = contentResolver.Query(uri, new string[] {OpenableColumns.DisplayName}, null, null, null);
            try
            {
            
            
            if (cursor != null && cursor.MoveToFirst())
            {
                var displayName = cursor.GetString(cursor.GetColumnIndex(OpenableColumns.DisplayName));

                return displayName;
            }
            return null;
            }
            finally
            {
                cursor?.Close();
            }
        }
    }
}
