/*
 * Lets an ExtendedWebView run JavaScript in the Android web view and get the result back in shared
 * code. OnElementChanged moves the script-request subscription from the old element to the new
 * one. ExecuteJavascript evaluates the script with this renderer as callback, and OnReceiveValue
 * hands the result string to the element. EmbeddedWebViewClient turns JavaScript on and requests
 * the page's HTML after each load, but its own callback ignores the value.
 */
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedWebView), typeof(ExtendedWebViewRenderer))]
namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Extended web view renderer.
    /// </summary>
    public class ExtendedWebViewRenderer : WebViewRenderer, IValueCallback
    {
        EmbeddedWebViewClient WebClient;

        /// <summary>
        /// Ons the element changed.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Only ExtendedWebView elements take part. A plain WebView gets no subscription.
                if (e.OldElement is ExtendedWebView control)
                {
                    control.OnExecuteJavascript -= ExecuteJavascript;
                }
            }
            
            if (e.NewElement != null)
            {
                if (e.NewElement is ExtendedWebView control)
                {
                    control.OnExecuteJavascript += ExecuteJavascript;
                }
            }
        }

        private void ExecuteJavascript(object sender, string javascript)
        {
            // The result arrives later through OnReceiveValue and not as a return value.
            Control.EvaluateJavascript(javascript, this);
        }

        /// <summary>
        /// Ons the receive value.
        /// </summary>
        /// <param name="value">Value.</param>
        public void OnReceiveValue(Java.Lang.Object value)
        {
            if (Element is ExtendedWebView element)
            {
                // Android gives the script's result JSON-encoded, so a string result arrives with
                // its quotes.
                element.OnJavascriptResultReceived((string)value);
            }
        }
    }

    public class EmbeddedWebViewClient : WebViewClient, IValueCallback
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Common.Droid.CustomRenderers.EmbeddedWebViewClient"/> class.
        /// </summary>
        /// <param name="view">View.</param>
        public EmbeddedWebViewClient(global::Android.Webkit.WebView view)
        {
            // Scripts are enabled as soon as the client is built for a view.
            view.Settings.JavaScriptEnabled = true;
        }

        /// <summary>
        /// Ons the page finished.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="url">URL.</param>
        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // After each page finishes, the inner HTML of the html element is wrapped in html tags
            // and sent to this client's OnReceiveValue.
            view.EvaluateJavascript(
                "(function() { return ('<html>'+document.getElementsByTagName('html')[0].innerHTML+'</html>'); })();",
                this);
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
        }
    }
}
