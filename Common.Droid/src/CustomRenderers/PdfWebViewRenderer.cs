/*
 * Turns on settings for showing documents in the Android WebView behind a Forms WebView: pages
 * loaded from file URLs may not read content from other origins, and pinch zoom with on-screen zoom
 * buttons is enabled.
 */
using Android.Content;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    class PdfWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = true;//Precaucion ZOOM Control
            }
        }
    }
}
