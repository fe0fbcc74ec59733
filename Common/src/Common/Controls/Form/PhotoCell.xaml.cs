/*
 * Shows a form cell for attaching photos, built from a PhotoFormEntry. The cell redraws its photo
 * strip from the entry's value at construction and again on each ValueChanged event. With no
 * photos it shows the camera and library buttons; with photos it shows the strip and an add icon.
 * Taps only forward to the entry's AddImage or AddFromCamera callbacks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Utilities;
using Common.Controls.Form.Entries;
using Common.Models;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoCell : ViewCell
    {
        private PhotoFormEntry Entry;
        public PhotoCell(PhotoFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += (object o, System.Collections.ObjectModel.ObservableCollection<PhotoFile> e) => UpdateValues(e);

            InitializeComponent();

            CameraButton.Title = Entry.Label;
            PhotosButton.Title = Entry.SecondaryLabel;
            PhotosButton.Image = Entry.SecondaryIcon;
            // Phones get the Medium named size and every other idiom gets Large, shared by both
            // buttons.
            PhotosButton.TitleFontSize = CameraButton.TitleFontSize = Device.GetNamedSize(Device.Idiom == TargetIdiom.Phone ? NamedSize.Medium : NamedSize.Large, typeof(Label));
            // The constructor draws the current value itself, not only on later events.
            UpdateValues(Entry.Value);
        }

        private void UpdateValues(IList<PhotoFile> values)
        {
            // The strip is cleared and rebuilt on every update, so each PhotoFile gets one
            // PhotoCellEntry.
            PhotoContainer.Children.Clear();
            foreach (var value in values)
            {
                var photoCellEntry = new PhotoCellEntry(Entry, value);
                PhotoContainer.Children.Add(photoCellEntry);
            }

            // Example: two photos show the strip and add icon and hide both buttons and the
            // divider; an empty list does the reverse.
            bool showPhotos = values.Any();
            AddIconButton.IsVisible = PhotoContainerScroller.IsVisible = showPhotos;
            CameraButton.IsVisible = PhotosButton.IsVisible = ButtonDivider.IsVisible = !showPhotos;
        }

        void AddIconButton_Tapped(object sender, EventArgs e)
        {
            // The add icon and the library button both call AddImage; only the flag differs, true
            // here.
            Entry.AddImage?.Invoke(true);
        }

        void AddPhoto_Tapped(object sender, EventArgs e)
        {
            Entry.AddImage?.Invoke(false);
        }

        void AddPhotoFromCamera_Tapped(object sender, EventArgs e)
        {
            Entry.AddFromCamera?.Invoke();
        }
    }
}
