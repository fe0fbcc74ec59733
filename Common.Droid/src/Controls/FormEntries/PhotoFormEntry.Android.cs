/*
 * Android view for a photo form entry that shows either add-photo buttons or a row of thumbnails
 * for the entry's photo collection. init only inflates the layout. SetEntry must run before
 * anything else, because it looks up the containers, wires the camera, gallery and photo-area taps
 * to the entry's actions, and renders the current collection. Every ValueChanged rebuilds the
 * thumbnails from scratch after disposing the old PhotoView images. DisposeFormEntryView
 * unsubscribes and clears them the same way.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Linq;
using Android.Provider;

using Math = System.Math;
using AndroidResource = Android.Resource;
using Common.Controls.Form.Entries;
using Common.Controls.Form;
using Common.Models;
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.Droid.Utils;

namespace Common.Droid.Controls.FormEntries
{
    public class PhotoFormEntry_Android : Android.Widget.RelativeLayout, IFormViewEntry
    {
        PhotoFormEntry Entry;
        LinearLayout photoMainContainer;
        LinearLayout photoContainer;
        LinearLayout addContainer;

        public PhotoFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public PhotoFormEntry_Android(Context context, PhotoFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public PhotoFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public PhotoFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            // Only inflates, so the container fields stay null until SetEntry looks them up.
            var li = Inflate(Context, Resource.Layout.form_entry_photo, this);
        }

        public void SetEntry(PhotoFormEntry entry)
        {
            Entry = entry;

            Entry.ValueChanged += Entry_ValueChanged;

            var addFromCameraButton = FindViewById<LinearLayout>(Resource.Id.addFromCameraButton);
            var addFromGalleryButton = FindViewById<LinearLayout>(Resource.Id.addImageButton);

            // The camera button uses the primary label and a fixed camera icon, and calls
            // AddFromCamera.
            SetupPhotoButton(addFromCameraButton, Entry.Label, Resource.Drawable.Camera,
            () =>
            {
                Entry.AddFromCamera?.Invoke();
            });

            // The gallery button takes its icon from the entry's SecondaryIcon and calls AddImage
            // with false.
            SetupPhotoButton(addFromGalleryButton, Entry.SecondaryLabel, CommonUtils.GetResourceIdFromImageSource(entry.SecondaryIcon),
            () =>
            {
                Entry.AddImage?.Invoke(false);
            });

            addContainer = FindViewById<LinearLayout>(Resource.Id.addButtonContainer);

            photoMainContainer = FindViewById<LinearLayout>(Resource.Id.photoMainContainer);
            photoContainer = FindViewById<LinearLayout>(Resource.Id.photoContainer);
            // Tapping the thumbnails area calls AddImage with true, unlike the gallery button,
            // which passes false.
            photoMainContainer.Click += (s3, a3) =>
            {
                Entry.AddImage?.Invoke(true);
            };

            UpdateValues(Entry.Value);
        }

        private void Entry_ValueChanged(object sender, ObservableCollection<PhotoFile> values)
        {
            UpdateValues(values);
        }

        private void UpdateValues(ObservableCollection<PhotoFile> values)
        {
            // Exactly one of the two is visible: the add buttons for an empty collection, or the
            // thumbnails for one or more photos.
            addContainer.Visibility = values.Any()
                ? ViewStates.Gone
                : ViewStates.Visible;
            photoMainContainer.Visibility = values.Any()
                ? ViewStates.Visible
                : ViewStates.Gone;
            
            // Old thumbnails are disposed and removed before new ones are added, so each call
            // leaves one PhotoView per PhotoFile in values.
            RemoveExistingImages();

            foreach (var v in values)
            {
                var photoView = new PhotoView(Context, Entry, v);
                
                photoContainer.AddView(photoView);
            }
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            RemoveExistingImages();
        }

        private void RemoveExistingImages()
        {
            // The child count is read once before removal. With a null container it is 0 and the
            // loop is skipped.
            var count = photoContainer?.ChildCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                var view = photoContainer.GetChildAt(i) as PhotoView;
                // Only PhotoView children get DisposeImages; other child types are just removed.
                view?.DisposeImages();
            }

            photoContainer.RemoveAllViews();

            // A garbage collection is forced only when at least one child view was removed.
            if (count > 0)
            {
                GC.Collect();
            }
        }

        private void SetupPhotoButton(LinearLayout buttonLayout, string label, int iconResId, Action onClicked)
        {
            // Each button layout must contain imageIcon and textLabel views.
            var iconView = buttonLayout.FindViewById<ImageView>(Resource.Id.imageIcon);
            var labelView = buttonLayout.FindViewById<TextView>(Resource.Id.textLabel);

            iconView.SetImageResource(iconResId);
            labelView.Text = label;

            buttonLayout.Click += (s1, a1) =>
            {
                onClicked?.Invoke();
            };
        }
    }
}
