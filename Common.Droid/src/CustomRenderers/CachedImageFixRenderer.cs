/*
 * Extends the FFImageLoading cached-image renderer so that a page can dispose a specific image
 * renderer on demand. When the element is a CachedImage2 with a DiposeTag, the renderer subscribes
 * to a MessagingCenter message named by that tag. Receiving the message unsubscribes the renderer
 * and disposes it.
 */
using System;
using Common.Controls;
using Common.Droid.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Forms.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CachedImage = FFImageLoading.Forms.CachedImage;
namespace Common.Droid.CustomRenderers
{
    public class CachedImageFixRenderer : CachedImageRenderer
    {
        /// <summary>
        /// This holds the message name used both to subscribe and to unsubscribe. It stays null
        /// when the element carries no tag.
        /// </summary>
        private string DisposeTag;

        public CachedImageFixRenderer() : base() { }
        public CachedImageFixRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base() { }

        protected override void OnElementChanged(ElementChangedEventArgs<CachedImage> e)
        {
            base.OnElementChanged(e);
            // Only CachedImage2 elements carry the tag; plain CachedImage elements get no
            // subscription.
            if ((Element as CachedImage2)?.DiposeTag != null)
            {
                DisposeTag = (Element as CachedImage2)?.DiposeTag;
                MessagingCenter.Subscribe<object>(this, DisposeTag, Dispose_CachedImage);
            }
        }

        /// <summary>
        /// Any exception raised while disposing is swallowed, so the message sender is not
        /// interrupted by a renderer that is already torn down.
        /// </summary>
        private void Dispose_CachedImage(object o)
        {
            try
            {
                ExplicitDispose();
            }
            catch { }
        }

        private void ExplicitDispose()
        {
            // The renderer unsubscribes before disposing, so a repeated message with the same tag
            // does not reach a disposed renderer.
            MessagingCenter.Unsubscribe<object>(this, DisposeTag);
            base.Dispose();
        }
    }
}
