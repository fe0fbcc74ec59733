/*
 * Hosts an EditableImage on a native EditableImage_Android and wires the two both ways. The
 * element's delete, save, save-to-album and cropped-signature events call into the native control.
 * The control's PhotosSaved and PhotoEdited events report back to the element. Changes to edit
 * mode and photo on the element are pushed to the control as they happen.
 */
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    public class EditableImageRenderer : ViewRenderer<EditableImage, EditableImage_Android>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<EditableImage> e)
        {
            base.OnElementChanged(e);

            // Unwiring runs before a new native control replaces Control, so handlers are removed
            // from the control the old element was attached to.
            if (e.OldElement != null && Control != null)
            {
                // Unsubscribe from event handler and cleanup any resources
                e.OldElement.DeleteShape -= Control.OnDeleteShape;
                e.OldElement.SavePhotos -= Control.OnSavePhotos;
                e.OldElement.SaveChanges -= Control.OnSaveChanges;
                e.OldElement.SaveToAlbum -= Control.OnSaveToAlbum;
                e.OldElement.SaveSignatureCropped -= Control.OnSaveSignatureCropped;
                Control.PhotosSaved -= e.OldElement.OnPhotosSaved;
                Control.PhotoEdited -= e.OldElement.OnPhotoEdited;
            }

            if (Element != null)
            {
                // A fresh native control, built with the element, is created on every element
                // change. Its edit mode is set at once so it matches the element from the start.
                EditableImage_Android nativeControl = new EditableImage_Android(Context, Element);
                SetNativeControl(nativeControl);
                Control.SetEditMode(Element.CurrentEditingMode);
            }

            if (e.NewElement != null)
            {
                // Subscribe to event handler and add any setup/configuration code
                e.NewElement.DeleteShape += Control.OnDeleteShape;
                e.NewElement.SavePhotos += Control.OnSavePhotos;   // save all attached photos
                e.NewElement.SaveChanges += Control.OnSaveChanges; // save changes of shape
                e.NewElement.SaveToAlbum += Control.OnSaveToAlbum;
                e.NewElement.SaveSignatureCropped += Control.OnSaveSignatureCropped;
                Control.PhotosSaved += e.NewElement.OnPhotosSaved;
                Control.PhotoEdited += e.NewElement.OnPhotoEdited;
            }
        }

        /// <summary>
        /// Only edit mode and photo reach the native control here; every other property is left to
        /// the base renderer.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == EditableImage.CurrentEditingModeProperty.PropertyName)
            {
                // just disabling/enabling buttons
                Control.SetEditMode(Element.CurrentEditingMode);
            }
            else if (e.PropertyName == EditableImage.PhotoProperty.PropertyName)
            {
                // The element's current Photo value is pushed to the native control each time the
                // property changes.
                Control.SetPhoto(Element.Photo);
            }
        }
    }
}
