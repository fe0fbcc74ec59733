using System;
using Common.Controls.Form.Entries;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public partial class PhotoCellEntry : ContentView
    {
        private const double IMAGEVIEW_HEIGHT = 110;

        private readonly PhotoFormEntry Entry;
        private readonly PhotoFile Photo;

        public PhotoCellEntry(PhotoFormEntry entry, PhotoFile photo)
        {
            Entry = entry;
            Photo = photo;
            InitializeComponent();
            ImageView.BackgroundColor = CalbedexUtil.LighterGray;
            ImageView.SourceUrl = Photo.ThumbnailImagePath;
            LockedImage.IsVisible = photo.IsReadOnly;
            CaptionLabel.IsVisible = !string.IsNullOrWhiteSpace(photo.ReadOnlyPhotoCaption);
            CaptionLabel.Text = photo.ReadOnlyPhotoCaption;
        }

        private void Image_Tapped(object sender, EventArgs e)
        {
            Entry.PhotoClicked?.Invoke(Photo);
        }

        private void ImageView_OnImageLoaded(object sender, EventArgs e)
        {
            // since we show the placeholder image by default this means it has successfully loaded an image so hide the placeholder background.
            ImageView.BackgroundColor = Color.Transparent;
            ImageView.HeightRequest = IMAGEVIEW_HEIGHT;
        }

        private void ImageView_OnLoadingFailed(object sender, EventArgs e)
        {
            // the image load failed so display the placeholder background color and make the photo cell a square.
            ImageView.BackgroundColor = CalbedexUtil.LighterGray;
            ImageView.HeightRequest = ImageView.WidthRequest = IMAGEVIEW_HEIGHT;
        }
    }
}
