/*
 * Bridges the shared CameraPreview element to a native CameraPreview_Android view. On each element
 * change it creates the native view if none exists yet. It then moves the element's flash and
 * take-photo handlers, and the native preview's PhotoSaved callback, from the old element to the
 * new one. Disposal stops the native preview before the base renderer is torn down.
 */
using Android.Content;
using Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    public class CameraPreviewRenderer : ViewRenderer<CameraPreview, CameraPreview_Android>
    {
        CameraPreview_Android cameraPreview;

        protected override void OnElementChanged(ElementChangedEventArgs<CameraPreview> e)
        {
            base.OnElementChanged(e);

            // The native view is created only once per renderer, so later element swaps reuse it
            // and only the event wiring changes.
            if (Control == null)
            {
                cameraPreview = new CameraPreview_Android(Context);
                SetNativeControl(cameraPreview);
            }

            if (e.OldElement != null)
            {
                // Unsubscribe from event handler and cleanup any resources
                e.OldElement.FlashOnOffHandler -= Control.OnTurnFlashOnOff;
                e.OldElement.TakePhotoHandler -= Control.OnTakePhoto;
                Control.Preview.PhotoSaved -= e.OldElement.OnPhotoSaved;
            }

            if (e.NewElement != null)
            {
                // Subscribe to event handler and add any setup/configuration code
                e.NewElement.FlashOnOffHandler += Control.OnTurnFlashOnOff;
                e.NewElement.TakePhotoHandler += Control.OnTakePhoto;
                Control.Preview.PhotoSaved += e.NewElement.OnPhotoSaved;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Stop runs only on managed disposal and relies on Control having been set in
            // OnElementChanged.
            if (disposing)
                Control.Stop();  // Stop preview before switching to other pages!!!

            base.Dispose(disposing);
        }
    }
}
