/*
 * Shows one photo's thumbnail in a tappable image, gives it a white background when it is the
 * selected photo, and reports taps through a command. The original image path is the previewer's
 * identity: SetSource stores it, IsPhoto compares against it and a tap passes it as the command
 * parameter. In portrait the layout stacks vertically, otherwise horizontally.
 */
using System;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Calbedex.Shared.Util;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = MR.Gestures.Image;

namespace Common.Controls.Camera
{
    public partial class AnnotationPhotoPreviewer : Xamarin.Forms.StackLayout
    {

        public ICommand TappedCommand;

        private string OriginalImagePath;

        public AnnotationPhotoPreviewer(PhotoFile photo, PhotoFile selectedPhoto, ScreenOrientation screenOrientation)
        {
            InitializeComponent();
            Orientation = screenOrientation == ScreenOrientation.Portrait ? StackOrientation.Vertical : StackOrientation.Horizontal;

            SetSource(photo);
            // SetSource must run first, because the selection check compares against the path it
            // stores.
            SetSelectionState(IsPhoto(selectedPhoto));
        }

        public void SetSelectionState(bool isSelected)
        {
            BackgroundColor = isSelected ? Color.White : Color.Transparent;
        }

        public bool IsPhoto(PhotoFile photo)
        {
            // A null photo matches only when the stored path is also null.
            return OriginalImagePath == photo?.OriginalImagePath;
        }

        public void Refresh(PhotoFile photo)
        {
            SetSource(photo);
        }

        private void SetSource(PhotoFile photo)
        {
            OriginalImagePath = photo.OriginalImagePath;
            // An edited photo shows its temporary thumbnail path instead of the regular one.
            ThumbnailImage.Source = photo.IsEdited ? photo.ThumbnailImagePathTemp : photo.ThumbnailImagePath;
        }

        private void Image_Tapped(object sender, EventArgs e)
        {
            // Does nothing when no command has been assigned.
            TappedCommand?.Execute(OriginalImagePath);
        }
    }
}
