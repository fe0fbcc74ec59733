/*
 * Android implementation of the app's platform utility service. It covers app and device
 * information, network state, hashing, screen and text measurement in density-independent units,
 * and sharing files through intents. It also launches email, maps and phone, and shows alerts.
 * Most calls reach Android through the static application context or through Forms.Context cast to
 * an Activity, so they must run while that activity exists. A few values are cached in fields: the
 * device id and the last typeface created for text measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Common.Utilities;
using Java.IO;
using Java.Util;
using Plugin.Geolocator;
using Xamarin.Forms;
using JavaIOFile = Java.IO.File;
using SystemIOFile = System.IO.File;
using AndroidApp = Android.App.Application;
using AndroidWeb = Android.Webkit.WebView;
using AndroidWebClient = Android.Webkit.WebViewClient;
using Common.DependencyServices;
using XamarinApplication = Xamarin.Forms.Application;
using static Android.OS.Build;
using PM = Android.Content.PM;
using Common.Droid.Utils;
using Size = Xamarin.Forms.Size;
using Point = Android.Graphics.Point;

namespace Common.Droid.DependencyServices
{
    public class AppUtils_Android : IAppUtils
    {
        /// <summary>
        /// Cached after the first lookup; a null result is looked up again on the next call.
        /// </summary>
        private string deviceid;
        private Typeface textTypeface;
        private string textTypefaceName;

        public string GetAppVersion()
        {
            Context context = AndroidApp.Context;
            string version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            return version.Trim();
        }

        public Dictionary<string, string> GetCookiesForUrl(string url)
        {
            // A URL with no cookies gives an empty string and therefore an empty dictionary.
            string cookies = CookieManager.Instance.GetCookie(url) ?? string.Empty;

            string[] cookieParts = cookies.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

            var returnCookies = new Dictionary<string, string>();

            foreach (string part in cookieParts)
            {
                // The split is limited to two parts so that values containing '=' stay whole. For
                // example, "a=1; b=x=y" gives a→"1" and b→"x=y", and a part without '=' maps to an
                // empty value.
                string[] keyvalsplit = part.Split(new char[] { '=' }, 2);
                // A repeated cookie name overwrites the earlier value.
                returnCookies[keyvalsplit[0]] = keyvalsplit.Length > 1 ? keyvalsplit[1] : string.Empty;
            }
            return returnCookies;
        }

        public string GetDeviceLanguage()
        {
            string lang = Locale.Default.Language;
            return lang;
        }

        public string GetDeviceLanguageDisplayName()
        {
            string lang = Locale.Default.DisplayName;
            return lang;
        }

        public string GetDeviceID()
        {
            if (deviceid == null)
            {
                deviceid = Android.Provider.Settings.Secure.GetString(
                    AndroidApp.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            }
            return deviceid;
        }

        public string GetOSVersion()
        {
            return Android.OS.Build.VERSION.Release;
        }

        public string GetDeviceModel()
        {
            return Android.OS.Build.Model;
        }

        public double GetUIScale()
        {
            //    Not true value but we can display quick action button and its normal size in portrait mode
            return CommonUtils.PixelDensity;
        }

        public bool IsInternetAvailable()
        {
            // A missing connectivity service and the absence of any active network both come out
            // as not connected.
            ConnectivityManager connectivityManager = AndroidApp.Context.GetSystemService("connectivity") as ConnectivityManager;
            NetworkInfo activeConnection = connectivityManager?.ActiveNetworkInfo;

            if (activeConnection == null)
            {
                return false;
            }
            else
            {
                return activeConnection.IsConnected;
            }
        }

        public string HashMD5(string str)
        {
            // The input is hashed as UTF-8 bytes, and the 16-byte digest is returned in Base64,
            // not hex.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
            var md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(data);
            return Convert.ToBase64String(hash);
        }

        public string HashSHA256(string str, int count)
        {
            var sha256 = SHA256.Create();
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(str);
            // Each round hashes the previous digest, so count 2 gives SHA256(SHA256(bytes)). A
            // count of zero or less returns the unhashed UTF-8 bytes in Base64.
            for (int x = 0; x < count; x++)
            {
                passwordBytes = sha256.ComputeHash(passwordBytes);
            }
            return Convert.ToBase64String(passwordBytes);
        }

        public Size GetDeviceDimensions()
        {
            // Forms.Context must be the app's ExtentedFormsAppCompatActivity, otherwise the cast
            // yields null and the WindowManager access fails.
            var windowManager = (Activity)(Forms.Context as ExtentedFormsAppCompatActivity);
            Point screenSize = new Point();
            windowManager.WindowManager.DefaultDisplay.GetSize(screenSize);
            DisplayMetrics metrics = new DisplayMetrics();
            windowManager.WindowManager.DefaultDisplay.GetMetrics(metrics);
            // Pixels are divided by density to give density-independent units; 1080x1920 pixels at
            // density 3 gives 360x640.
            return new Size(screenSize.X / metrics.Density, screenSize.Y / metrics.Density);
        }

        public double GetDeviceStatusBarHeight()
        {
            float statusBar = 0;
            // This is the system's own status bar dimension, looked up by name; 0 means the
            // platform has no such resource, and the method then returns 0.
            int resourceId = Forms.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                var windowManager = (Activity)(Forms.Context as ExtentedFormsAppCompatActivity);
                DisplayMetrics metrics = new DisplayMetrics();
                windowManager.WindowManager.DefaultDisplay.GetMetrics(metrics);
                // Pixels are converted to density-independent units; 72 pixels at density 3 gives
                // 24.
                statusBar = Forms.Context.Resources.GetDimensionPixelSize(resourceId) / metrics.Density;
            }
            return statusBar;
        }

        public void CleanUpPhotoFiles()
        {
            // Every file in the Personal/PhotoFiles folder is deleted, and subfolders are left
            // alone. A missing folder is simply skipped.
            string localPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "PhotoFiles");

            if (System.IO.Directory.Exists(localPath))
            {
                var files = System.IO.Directory.GetFiles(localPath);
                foreach (var file in files)
                {
                    SystemIOFile.Delete(file);
                }
            }
        }

        public void InitGeoLocator()
        {
            // The value is read and discarded.
            var locator = CrossGeolocator.Current;
        }

        public void OpenShareSheet(string fileName, string localFilePath)
        {
            // The file is copied into the public Downloads folder so that other apps can open it,
            // and an existing file with the same name is overwritten.
            string publicPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;
            string downloadFile = System.IO.Path.Combine(publicPath, fileName);
            SystemIOFile.Copy(localFilePath, downloadFile, true);

            JavaIOFile file = new JavaIOFile(downloadFile);
            file.SetReadable(true, false);

            Android.Net.Uri uri;
            if (Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                uri = Android.Net.Uri.FromFile(file);
            }
            else
            {
                // This authority must match a FileProvider the app declares, or GetUriForFile
                // throws.
                string authority = AndroidApp.Context.ApplicationContext.PackageName + ".fileprovider";
                uri = FileProvider.GetUriForFile(AndroidApp.Context, authority, file);
            }

            Intent intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, uri);
            // The MIME type comes from the original path's extension, and unknown types fall back
            // to application/octet-stream.
            intent.SetType(GetMimeType(localFilePath));

            var shareFileCaption = L.T("Share");
            Intent shareIntent = Intent.CreateChooser(intent, shareFileCaption);
            ((Activity)Forms.Context).StartActivity(shareIntent);
        }

        public ConnectionType GetConnection()
        {
            ConnectivityManager connectivityManager = AndroidApp.Context.GetSystemService("connectivity") as ConnectivityManager;
            NetworkInfo activeConnection = connectivityManager?.ActiveNetworkInfo;

            if (activeConnection != null && activeConnection.IsConnected)
            {
                // Any connected network other than Wi-Fi, such as Ethernet or VPN, is reported as
                // Cellular.
                if (activeConnection != null && activeConnection.Type == ConnectivityType.Wifi)
                {
                    return ConnectionType.Wifi;
                }
                else
                {
                    return ConnectionType.Cellular;
                }
            }
            return ConnectionType.NotConnected;
        }

        public void CopyToClipboard(string text)
        {
            // This is the legacy text-only clipboard API, and it replaces the current clipboard
            // content.
            var clipboardManager = (Android.Text.ClipboardManager)AndroidApp.Context.GetSystemService(Context.ClipboardService);
            clipboardManager.Text = text;
        }

        public void OpenNativeEmailApp(List<string> emails, string subject, string message, Tuple<string, string> attachmentFile) // file.Item1 is the name and file.Item2 is the filepath
        {
            // The email intent starts as message/rfc822 so that mail apps are the likely chooser
            // targets. An attachment later replaces this type.
            Intent email = new Intent(Intent.ActionSend);

            email.PutExtra(Intent.ExtraEmail, emails.ToArray());
            email.PutExtra(Intent.ExtraSubject, subject);
            email.PutExtra(Intent.ExtraText, message);

            email.SetType("message/rfc822");

            // attachmentFile itself must not be null; only its path may be empty.
            string fileName = attachmentFile.Item1;
            string filePath = attachmentFile.Item2;

            // The attachment is added only when the file exists; otherwise the email is sent with
            // just text.
            if (!string.IsNullOrEmpty(attachmentFile.Item2) && System.IO.File.Exists(filePath))
            {
                string publicPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;

                string mediaFile = System.IO.Path.Combine(publicPath, fileName);

                System.IO.File.Copy(filePath, mediaFile, true);

                JavaIOFile file = new JavaIOFile(mediaFile);
                file.SetReadable(true, false);
                Android.Net.Uri uri;
                if (Build.VERSION.SdkInt < BuildVersionCodes.N)
                {
                    uri = Android.Net.Uri.FromFile(file);
                }
                else
                {
                    string authority = AndroidApp.Context.ApplicationContext.PackageName + ".fileprovider";
                    uri = FileProvider.GetUriForFile(AndroidApp.Context, authority, file);
                    // Receiving apps need an explicit read grant for the FileProvider URI. Before
                    // N the world-readable file in Downloads suffices.
                    email.AddFlags(ActivityFlags.GrantReadUriPermission);
                }

                email.PutExtra(Intent.ExtraStream, uri);
                // The attachment's MIME type replaces message/rfc822, so the chooser may also
                // offer apps other than mail apps.
                email.SetType(GetMimeType(filePath));
            }

            var intent = Intent.CreateChooser(email, L.T("Share"));

            ((Activity)Forms.Context).StartActivity(intent);
        }

        public void LaunchNativeMap(string address)
        {
            // The address is URL-encoded so that spaces and symbols survive in the geo: query. For
            // example, "1 Main St" becomes "1+Main+St".
            address = WebUtility.UrlEncode(address);
            Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse("geo:0,0?q=" + address);
            Intent intent = new Intent(Intent.ActionView, gmmIntentUri);
            Forms.Context.StartActivity(intent);
        }

        public Size MeasureTextSize(string text, double fontSize, string fontName = null)
        {
            // For measuring text widths (without textwrapping) we can use a temporary TextView
            var textView = new TextView(AndroidApp.Context);
            // A null font name uses the system default typeface, and other names go through the
            // single-entry cache.
            textView.Typeface = GetTypeface(fontName);
            textView.SetText(text, TextView.BufferType.Normal);
            textView.SetTextSize(ComplexUnitType.Sp, (float)fontSize);
            // Unspecified specs let the TextView take its natural size, so text is measured on one
            // line unless it holds explicit line breaks.
            int widthSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
            int heightSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
            textView.Measure(widthSpec, heightSpec);
            // Measured pixels are divided by density so the result matches the sp/dp units of
            // fontSize.
            float density = AndroidApp.Context.Resources.DisplayMetrics.Density;
            return new Size((double)textView.MeasuredWidth / density, (double)textView.MeasuredHeight / density);
        }

        public void DisplayAlert(string title, string message, params AlertButton[] buttons)
        {
            Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(Forms.Context);
            builder.SetTitle(title).SetMessage(message);

            // Add Buttons
            foreach (var button in buttons)
            {
                // Android dialogs hold one button of each kind, so a second button of the same
                // type replaces the first. Any other type is ignored.
                switch (button.ButtonType)
                {
                    case AlertButton.Type.Neutral:
                        builder.SetNeutralButton(button.Title, (s, e) =>
                        {
                            button.Clicked?.Invoke();
                        });
                        break;
                    case AlertButton.Type.Positive:
                        builder.SetPositiveButton(button.Title, (s, e) =>
                        {
                            button.Clicked?.Invoke();
                        });
                        break;
                    case AlertButton.Type.Negative:
                        builder.SetNegativeButton(button.Title, (s, e) =>
                        {
                            button.Clicked?.Invoke();
                        });
                        break;
                }
            }

            // Display
            builder.SetCancelable(false).Create().Show();
        }

        public Thickness GetSafeAreaInset()
        {
            // Android reports no safe-area inset here, so callers always get zero on all sides.
            return new Thickness(0);
        }

        public bool OpenPhone(string number)
        {
            try
            {
                // Spaces are removed from the number before dialing. A null number yields the bare
                // "tel:" URI.
                number = number?.Replace(" ", "").Trim();
                Device.OpenUri(new System.Uri("tel:" + number));
                return true;
            }
            catch (Exception e)
            {
                CalbedexUtil.ReportError(e);
                return false;
            }
        }

        private Typeface GetTypeface(string fontName)
        {
            // The cache is skipped for null, so a default request does not evict the cached named
            // font.
            if (fontName == null)
                return Typeface.Default;

            // Only the most recent named typeface is kept. Alternating between two font names
            // recreates the typeface on every switch.
            if (textTypeface == null || textTypefaceName != fontName)
            {
                textTypeface = Typeface.Create(fontName, TypefaceStyle.Normal);
                textTypefaceName = fontName;
            }
            return textTypeface;
        }

        private string GetMimeType(string filePathWithExtension)
        {
            string mimeType = "application/octet-stream"; // default: Arbitrary Binary Data
            try
            {
                // The path is lowercased because the MIME map's lookup is case-sensitive.
                var filenameAndExtension = filePathWithExtension.ToLower();
                String ext = MimeTypeMap.GetFileExtensionFromUrl(filenameAndExtension);
                string tmpType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);
                // An empty lookup or any exception leaves the arbitrary-binary default in place.
                if (!string.IsNullOrEmpty(tmpType))
                    mimeType = tmpType;
            }
            catch { }
            return mimeType;
        }
    }
}
