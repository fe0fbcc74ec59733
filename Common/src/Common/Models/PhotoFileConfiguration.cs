/*
 * Mutable static photo encoding settings. JPEG quality is given in each platform's own scale, 0 to
 * 1 on iOS and 0 to 100 on Android. The thumbnail side is chosen once from the runtime platform:
 * 200 on Android and 300 elsewhere.
 */
using Xamarin.Forms;

namespace Common.Models
{
    public class PhotoFileConfiguration
    {
        /// <summary>
        /// Use it for IOS
        /// </summary>
        public static float JpegCompression_iOS= 0.5f;

        /// <summary>
        /// Use it for Android
        /// </summary>
        public static int JpegCompression_Android = 75;
        public static int QuadraticPhotoSideLength = 1440;
        public static int QuadraticThumbnailSideLength = (Device.RuntimePlatform == Device.Android) ? 200 : 300;
    }
}
