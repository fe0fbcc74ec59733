/*
 * Renders one photo of a photo form entry from its cached thumbnail. It overlays a lock icon and a
 * caption when the photo is read-only. The image loads asynchronously, and both success and
 * failure are marshalled to the main thread before the overlays are updated. A tap forwards the
 * photo to the entry's PhotoClicked handler. The owner may call DisposeImages to release the
 * drawables early.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Models;
using Common.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls
{
    public class PhotoView : global::Android.Widget.RelativeLayout
    {
        readonly PhotoFormEntry Entry;
        readonly PhotoFile Photo;

        ImageView PhotoImageView;
        ImageView LockImageView;
        TextView CaptionTextView;

        /// <summary>
        /// View that displays a photo on a PhotoFormEntry
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="entry">Entry.</param>
        /// <param name="photo">Photo.</param>
        public PhotoView(Context context, PhotoFormEntry entry, PhotoFile photo) : base(context)
        {
            this.Entry = entry;
            this.Photo = photo;

            Init();
        }

        /// <summary>
        /// Init the instance.
        /// </summary>
        void Init()
        {
            // Inflates the layout with this view as its parent, so the FindViewById calls below
            // search these new children.
            Android.Views.View.Inflate(Context, Resource.Layout.form_entry_photoview, this);

            this.PhotoImageView = FindViewById<ImageView>(Resource.Id.photoImageView);
            this.LockImageView = FindViewById<ImageView>(Resource.Id.lockImageView);
            this.CaptionTextView = FindViewById<TextView>(Resource.Id.captionTextView);

            // Placeholder backdrop while loading. It is cleared on success and left in place on
            // failure.
            this.PhotoImageView.SetBackgroundColor(CalbedexUtil.LighterGray.ToAndroid());

            this.PhotoImageView.Click += Clicked;

            ImageViewUtilities.SetImageBitmapFromDataCache(
                this.PhotoImageView,
                this.Photo.ThumbnailImagePath,
                () => Device.BeginInvokeOnMainThread(SetImage_Completed),
                error => Device.BeginInvokeOnMainThread(SetImage_Failed));
        }

        /// <summary>
        /// Raises the clicked event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void Clicked(object sender, EventArgs e)
        {
            // Does nothing when the entry has no handler attached.
            this.Entry.PhotoClicked?.Invoke(Photo);
        }

        /// <summary>
        /// Sets the image complete callback.
        /// </summary>
        void SetImage_Completed()
        {
            this.PhotoImageView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            UpdateUI();
        }

        /// <summary>
        /// Sets the image failed callback.
        /// </summary>
        void SetImage_Failed()
        {
            UpdateUI();
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        void UpdateUI()
        {
            this.LockImageView.Visibility = Photo.IsReadOnly ? ViewStates.Visible : ViewStates.Gone;

            // The caption is hidden when it is null, empty or whitespace only.
            this.CaptionTextView.Visibility = string.IsNullOrWhiteSpace(Photo.ReadOnlyPhotoCaption) ? ViewStates.Gone : ViewStates.Visible;
            this.CaptionTextView.Text = Photo.ReadOnlyPhotoCaption;
        }

        /// <summary>
        /// Clean up image data as early as possible
        /// </summary>
        public void DisposeImages()
        {
            // The drawable is captured before it is replaced, so it can be disposed once the view
            // no longer holds it.
            var photo = PhotoImageView.Drawable;
            PhotoImageView.SetImageBitmap(null);
            photo?.Dispose();

            var lockIcon = LockImageView.Drawable;
            LockImageView.SetImageBitmap(null);
            lockIcon?.Dispose();
        }
    }
}
