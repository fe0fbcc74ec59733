/*
 * Runs a photo annotation screen: a preview control draws shapes on the selected photo in the
 * current edit mode, and a strip of thumbnails picks which photo is shown. Buttons save, undo,
 * cancel, add or delete photos. The view model holds the photo list, the selection and the edit
 * mode. The thumbnail strip is built from that list and kept in step by finding each previewer
 * through IsPhoto. When PreviewImage raises PhotosSaved, the handler here copies each photo's temp
 * edited and thumbnail files over their final paths, then raises the page's own PhotosSaved.
 * OnSizeAllocated rebuilds the grid layout and the thumbnail strip whenever the orientation flips.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Controls;
using Common.Controls.Camera;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Resources;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoAnnotationPage
    {
        /// <summary>
        /// Raised only from OnCancelled, when the cancel button is tapped.
        /// </summary>
        public event EventHandler Cancelled;
        /// <summary>
        /// Raised by OnPhotosSaved with the view model's whole photo list, after temp files are
        /// copied to their final paths. This covers both PreviewImage's save event and a delete for
        /// which the view model's DeleteSelectedPhoto returns true.
        /// </summary>
        public event EventHandler<ObservableCollection<PhotoFile>> PhotosSaved;

        private readonly PhotoAnnotationViewModel ViewModel;
        /// <summary>
        /// Used to open the add-photo action sheet and to show the permission-denied alert.
        /// </summary>
        private readonly PhotoFormEntry PhotoEntry;

        /// <summary>
        /// Holds the enum's default until the first OnSizeAllocated sets it from the page size;
        /// thumbnails built before then use that default.
        /// </summary>
        private ScreenOrientation ScreenOrientation;

        public PhotoAnnotationPage(PhotoAnnotationViewModel viewModel, PhotoFormEntry photoFormEntry)
        {
            ViewModel = viewModel;
            PhotoEntry = photoFormEntry;
            // Set before InitializeComponent, so the bindings the XAML creates resolve against the
            // view model straight away.
            BindingContext = ViewModel;

            InitializeComponent();

            // The named buttons exist only after InitializeComponent, so commands are wired here
            // and not earlier.
            SaveButton.ButtonCommand                 = new ClickCommand(SaveAll);
            UndoButton.ButtonCommand                 = new ClickCommand(() => { PreviewImage.OnDeleteShape(); });
            MoreButton.ButtonCommand                 = new ClickCommand(MoreClicked);
            CancelButton.ButtonCommand               = new ClickCommand(OnCancelled);
            ArrowButton.ButtonCommand                = new ClickCommand(() => { SwitchDrawingIcons(EditMode.Arrow); });
            BoxButton.ButtonCommand                  = new ClickCommand(() => { SwitchDrawingIcons(EditMode.Box); });
            PencilButton.ButtonCommand               = new ClickCommand(() => { SwitchDrawingIcons(EditMode.Pencil); });
            TextButton.ButtonCommand                 = new ClickCommand(() => { SwitchDrawingIcons(EditMode.Text); });
            // Paints the four drawing icons to match the view model's starting edit mode.
            SetDrawingIcons();

            PreviewImage.PhotosSaved += OnPhotosSaved;
            PreviewImage.PhotoEdited += OnPhotoEdited;
            // Builds thumbnails with the default orientation; OnSizeAllocated rebuilds them once
            // the real orientation is known.
            SetupThumbnails();

            // The safe-area inset is applied again on every orientation change.
            ContentGrid.Padding = DependencyServiceFactory.AppUtils.GetSafeAreaInset();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The chosen label is compared against the same localized strings passed in. Cancel, or
        /// any other result, matches neither and does nothing.
        /// </summary>
        private async void MoreClicked()
        {
            var    downloadButton = L.T("Save photo to album");
            var    deleteButton   = L.T("Delete photo");
            var    selectedValue  = await this.DisplayActionSheetFixed(L.T("Choose"), L.T("Cancel"), deleteButton,
                                                                       downloadButton );
            if (selectedValue == downloadButton)
            {
                Analytics.TrackEvent("Photo", "Save to album", "PhotoAnnotationPage");
                SaveToAlbum();
            }
            else if (selectedValue == deleteButton)
            {
                Analytics.TrackEvent("Photo", "Delete photo", "PhotoAnnotationPage");
                DeleteSelectedPhoto();
            }
        }

        /// <summary>
        /// IsValidAmount gets true here and false in AddPhoto_Tapped. Only when it passes are
        /// photos saved and the save tracked with the photo count.
        /// </summary>
        private void SaveAll()
        {
            if (PhotoFormEntry.IsValidAmount(ViewModel.Photos, true))
            {
                PreviewImage.OnSavePhotos();
                Analytics.TrackEvent("Photo", "Save all", "PhotoAnnotationPage", ViewModel.Photos.Count);
            }
        }

        private async void SaveToAlbum()
        {
            // Android asks for the Storage permission and other platforms for Photos; a refusal
            // shows the form entry's denied alert instead of saving.
            if (await PermissionUtil.RequestPermission(Device.RuntimePlatform == Device.Android ? Permission.Storage : Permission.Photos))
            {
                PreviewImage.OnSaveToAlbum();
            }
            else
            {
                PhotoEntry.ShowPermissionDeniedAlert(PhotoMediaType.Photos);
            }
        }

        private void DeleteSelectedPhoto()
        {
            // The thumbnail is removed first because RemoveThumbnail finds it by the current
            // SelectedPhoto, which the view model's delete replaces.
            RemoveThumbnail(ViewModel.SelectedPhoto);
            if (ViewModel.DeleteSelectedPhoto())
            {
                // A true result ends the session as if saved, so listeners get the remaining
                // photos.
                OnPhotosSaved(this, EventArgs.Empty);
                return;
            }

            // The old selection is passed as null because its thumbnail is already gone; only the
            // new selection is highlighted.
            SetSelectionThumbnail(null, ViewModel.SelectedPhoto);
        }

        private void SetDrawingIcons()
        {
            // Each of the four modes is set, so only the icon for the current mode shows as
            // selected.
            var currentMode = ViewModel.CurrentEditMode;
            SetSelectedDrawingIcon(EditMode.Arrow, currentMode == EditMode.Arrow);
            SetSelectedDrawingIcon(EditMode.Box, currentMode == EditMode.Box);
            SetSelectedDrawingIcon(EditMode.Pencil, currentMode == EditMode.Pencil);
            SetSelectedDrawingIcon(EditMode.Text, currentMode == EditMode.Text);
        }

        private void SwitchDrawingIcons(EditMode selectedMode)
        {
            // Tapping the active tool again leaves the icons and mode untouched.
            if (ViewModel.CurrentEditMode == selectedMode)
            {
                return;
            }

            // Must run before the assignment below, since it reads the old mode from the view
            // model to deselect its icon.
            SetSelectedDrawingIcon(ViewModel.CurrentEditMode, false);
            SetSelectedDrawingIcon(selectedMode, true);

            ViewModel.CurrentEditMode = selectedMode;
        }

        /// <summary>
        /// Maps a mode to its button's normal or selected image. Any mode outside these four
        /// throws, so SwitchDrawingIcons fails if CurrentEditMode holds another value.
        /// </summary>
        private void SetSelectedDrawingIcon(EditMode mode, bool selected)
        {
            switch (mode)
            {
                case EditMode.Arrow:
                    ArrowButton.Image  = selected ? "AnnotationArrowSelected.png" : "AnnotationArrow.png";
                    break;
                case EditMode.Pencil:
                    PencilButton.Image = selected ? "AnnotationPencilSelected.png" : "AnnotationPencil.png";
                    break;
                case EditMode.Box:
                    BoxButton.Image    = selected ? "AnnotationRectangleSelected.png" : "AnnotationRectangle.png";
                    break;
                case EditMode.Text:
                    TextButton.Image   = selected ? "AnnotationTextSelected.png" : "AnnotationText.png";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        private void SetupThumbnails()
        {
            // A full rebuild: clear, then add one previewer per photo, then the add tile. The tile
            // must stay last, because AddThumbnails inserts before it.
            ThumbnailContainer.Children.Clear();

            AddThumbnails(ViewModel.Photos, false);

            var newThumbnail = new Image
                {
                    Source = "Add.png",
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
            newThumbnail.SetTintColor(Color.White);
            // An 84 by 84 gray tile whose stack direction follows the orientation; tapping it runs
            // AddPhoto_Tapped.
            var container = new MR.Gestures.StackLayout
                {
                    WidthRequest = 84,
                    HeightRequest = 84,
                    Orientation = ScreenOrientation == ScreenOrientation.Portrait ? StackOrientation.Horizontal : StackOrientation.Vertical,
                    Margin = new Thickness(2, 2),
                    BackgroundColor = Color.Gray,
                    Children = { newThumbnail },
                    TappedCommand = new ClickCommand(AddPhoto_Tapped)
                };
            ThumbnailContainer.Children.Add(container);
        }

        private void AddThumbnails(ICollection<PhotoFile> newPhotos, bool insert)
        {
            foreach (var newPhoto in newPhotos)
            {
                var previewer = GetPreviewer(newPhoto);
                if (insert)
                {
                    // Count - 1 is the add tile's index, so new previewers go just before it. For
                    // example, with three previewers plus the tile (Count 4), the new one goes to
                    // index 3 and the tile moves to 4.
                    int newIndex = ThumbnailContainer.Children.Count - 1;
                    ThumbnailContainer.Children.Insert(newIndex, previewer);
                }
                else
                {
                    ThumbnailContainer.Children.Add(previewer);
                }
            }
        }

        private void RemoveThumbnail(PhotoFile photo)
        {
            // Picks the first previewer whose IsPhoto matches; non-previewer children such as the
            // add tile count as no match.
            var item = ThumbnailContainer.Children.FirstOrDefault(x => (x as AnnotationPhotoPreviewer)?.IsPhoto(photo) ?? false);

            ThumbnailContainer.Children.Remove(item);
        }

        private void RefreshThumbnail(PhotoFile photo)
        {
            (ThumbnailContainer.Children.FirstOrDefault(x => (x as AnnotationPhotoPreviewer)?.IsPhoto(photo) ?? false) as AnnotationPhotoPreviewer)?.Refresh(photo);
        }

        private void SetSelectionThumbnail(PhotoFile oldSelection, PhotoFile newSelection)
        {
            // Either lookup can come back null, for example with a null selection or a removed
            // thumbnail; the null-conditional calls then skip that side.
            var oldThumbnail = ThumbnailContainer.Children.FirstOrDefault(x => (x as AnnotationPhotoPreviewer)?.IsPhoto(oldSelection) ?? false) as AnnotationPhotoPreviewer;
            var newThumbnail = ThumbnailContainer.Children.FirstOrDefault(x => (x as AnnotationPhotoPreviewer)?.IsPhoto(newSelection) ?? false) as AnnotationPhotoPreviewer;

            oldThumbnail?.SetSelectionState(false);
            newThumbnail?.SetSelectionState(true);
        }

        private AnnotationPhotoPreviewer GetPreviewer(PhotoFile photo)
        {
            // Each previewer gets the current selection and orientation at build time. Its tap
            // passes a parameter that UpdateSelectedPhoto reads as an original image path.
            AnnotationPhotoPreviewer preview = new AnnotationPhotoPreviewer(photo, ViewModel.SelectedPhoto, ScreenOrientation);
            preview.TappedCommand = new ClickCommand(UpdateSelectedPhoto);
            return preview;
        }

        private void UpdateSelectedPhoto(object photoPath)
        {
            // The cast throws if the tap parameter isn't a string. If no photo has that path,
            // photoFile is null and the selection becomes null.
            string originalImagePath = (string)photoPath;
            var photoFile = ViewModel.Photos.FirstOrDefault(x => x.OriginalImagePath == originalImagePath);
            // Highlights are swapped before the assignment so the old selection can still be read
            // from the view model.
            SetSelectionThumbnail(ViewModel.SelectedPhoto, photoFile);
            ViewModel.SelectedPhoto = photoFile;
        }

        private void AddPhoto_Tapped()
        {
            Analytics.TrackEvent("Photo", "Add photo", "PhotoAnnotationPage");
            if (PhotoFormEntry.IsValidAmount(ViewModel.Photos, false))
            {
                // Pending edits on the shown photo are committed before the action sheet opens and
                // the list can change. UpdatePhotos is passed for both callbacks, and the last
                // photo goes in as the first argument.
                PreviewImage.OnSaveChanges();
                PhotoEntry.ShowActionSheet(ViewModel.Photos.LastOrDefault(), true, UpdatePhotos, UpdatePhotos);
            }
        }

        private void UpdatePhotos(ICollection<PhotoFile> newPhotos)
        {
            // An empty result, such as a cancelled pick, leaves the list, selection and thumbnails
            // as they are.
            if (!newPhotos.Any())
            {
                return;
            }

            var allPhotos = new List<PhotoFile>(ViewModel.Photos);
            allPhotos.AddRange(newPhotos);
            // The view model gets a cloned combined list. Its last element comes from newPhotos,
            // so the newest added photo becomes selected.
            ViewModel.Photos = PhotoFile.CloneList(allPhotos);
            var oldSelection = ViewModel.SelectedPhoto;
            var newSelection = ViewModel.Photos.LastOrDefault();
            ViewModel.SelectedPhoto = newSelection;

            // Only the new photos get thumbnails, inserted before the add tile; existing
            // previewers stay.
            AddThumbnails(newPhotos, true);
            SetSelectionThumbnail(oldSelection, newSelection);
        }

        private void OnPhotosSaved(object sender, EventArgs e)
        {
            foreach (var photo in ViewModel.Photos)
            {
                // Clears the cached bitmap and edited flag on every photo. Each temp edited and
                // thumbnail file is then copied over its final path, overwriting it, before
                // listeners are told.
                photo.LoadedBitmap = null;
                photo.IsEdited = false;
                DependencyServiceFactory.FileSystem.CopyFile(photo.EditedImagePathTemp, photo.EditedImagePath, true);
                DependencyServiceFactory.FileSystem.CopyFile(photo.ThumbnailImagePathTemp, photo.ThumbnailImagePath, true);
            }

            PhotosSaved?.Invoke(this, ViewModel.Photos);
        }

        private void OnPhotoEdited(object sender, PhotoFile photo)
        {
            // Only the edited photo's thumbnail is refreshed, not the whole strip.
            RefreshThumbnail(photo);
        }

        private void OnCancelled()
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Reads the Width and Height properties, not the arguments; a square page counts as
            // portrait. Layout work runs only when the orientation differs from the stored one.
            ScreenOrientation screenOrientationNew = Width > Height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            if (screenOrientationNew != this.ScreenOrientation)
            {
                ScreenOrientation = screenOrientationNew;
                ContentGrid.RowDefinitions.Clear();
                ContentGrid.ColumnDefinitions.Clear();
                ContentGrid.Padding = DependencyServiceFactory.AppUtils.GetSafeAreaInset();

                if (ScreenOrientation == ScreenOrientation.Portrait)
                {
                    // Portrait rows, top to bottom: top buttons (auto), preview (star), drawing
                    // buttons (auto), thumbnails (fixed 100).
                    ContentGrid.RowDefinitions.Add(new RowDefinition { Height       = GridLength.Auto });
                    ContentGrid.RowDefinitions.Add(new RowDefinition { Height       = GridLength.Star });
                    ContentGrid.RowDefinitions.Add(new RowDefinition { Height       = GridLength.Auto });
                    ContentGrid.RowDefinitions.Add(new RowDefinition { Height       = 100 });
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width  = GridLength.Star });

                    Grid.SetRow(PreviewImage, 1);
                    Grid.SetColumn(PreviewImage, 0);
                    Grid.SetRow(TopButtons, 0);
                    Grid.SetColumn(TopButtons, 0);
                    Grid.SetRow(BottomButtons, 2);
                    Grid.SetColumn(BottomButtons, 0);
                    Grid.SetRow(ThumbnailContainerScroller, 3);
                    Grid.SetColumn(ThumbnailContainerScroller, 0);
                    Grid.SetRow(BackgroundView, 0);
                    Grid.SetColumn(BackgroundView, 0);
                    // The background spans all four rows and is lowered so it sits behind the
                    // other controls.
                    Grid.SetRowSpan(BackgroundView, 4);
                    Grid.SetColumnSpan(BackgroundView, 1);
                    ContentGrid.LowerChild(BackgroundView);

                    TopButtons.Orientation = StackOrientation.Horizontal;
                    TopButtons.Padding = new Thickness(10, 10, 10, 5);
                    TopButtons.HorizontalOptions = LayoutOptions.FillAndExpand;
                    TopButtons.VerticalOptions = LayoutOptions.Start;
                    CancelButton.HorizontalOptions = LayoutOptions.StartAndExpand;
                    CancelButton.VerticalOptions = LayoutOptions.EndAndExpand;
                    SaveButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                    SaveButton.VerticalOptions = LayoutOptions.EndAndExpand;

                    BottomButtons.Orientation = StackOrientation.Horizontal;
                    BottomButtons.Padding = new Thickness(10, 5, 10, 5);

                    DrawingButtons.Orientation = StackOrientation.Horizontal;
                    DrawingButtons.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    DrawingButtons.VerticalOptions = LayoutOptions.FillAndExpand;
                    DrawingButtons.Spacing = 1;
                    UndoButton.HorizontalOptions = LayoutOptions.End;
                    UndoButton.VerticalOptions = LayoutOptions.FillAndExpand;

                    ThumbnailContainerScroller.Orientation = ScrollOrientation.Horizontal;
                    ThumbnailContainer.Orientation = StackOrientation.Horizontal;
                    ThumbnailContainer.Padding = new Thickness(8);
                }
                else
                {
                    // Landscape mirrors portrait into columns, left to right: top buttons,
                    // preview, drawing buttons, thumbnails at fixed width 100. The background
                    // spans all four columns.
                    ContentGrid.RowDefinitions.Add(new RowDefinition { Height       = GridLength.Star });
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width  = GridLength.Auto });
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width  = GridLength.Star });
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width  = GridLength.Auto });
                    ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width  = 100 });

                    Grid.SetRow(PreviewImage, 0);
                    Grid.SetColumn(PreviewImage, 1);
                    Grid.SetRow(TopButtons, 0);
                    Grid.SetColumn(TopButtons, 0);
                    Grid.SetRow(BottomButtons, 0);
                    Grid.SetColumn(BottomButtons, 2);
                    Grid.SetRow(ThumbnailContainerScroller, 0);
                    Grid.SetColumn(ThumbnailContainerScroller, 3);
                    Grid.SetRow(BackgroundView, 0);
                    Grid.SetColumn(BackgroundView, 0);
                    Grid.SetRowSpan(BackgroundView, 1);
                    Grid.SetColumnSpan(BackgroundView, 4);
                    ContentGrid.LowerChild(BackgroundView);

                    TopButtons.Orientation = StackOrientation.Vertical;
                    TopButtons.Padding = new Thickness(5, 10, 5, 10);
                    TopButtons.HorizontalOptions = LayoutOptions.Start;
                    TopButtons.VerticalOptions = LayoutOptions.FillAndExpand;
                    CancelButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    CancelButton.VerticalOptions = LayoutOptions.StartAndExpand;
                    SaveButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    SaveButton.VerticalOptions = LayoutOptions.EndAndExpand;

                    BottomButtons.Orientation = StackOrientation.Vertical;
                    BottomButtons.Padding = new Thickness(5, 10, 5, 10);

                    DrawingButtons.Orientation = StackOrientation.Vertical;
                    DrawingButtons.HorizontalOptions = LayoutOptions.FillAndExpand;
                    DrawingButtons.VerticalOptions = LayoutOptions.CenterAndExpand;
                    DrawingButtons.Spacing = 1;
                    UndoButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                    UndoButton.VerticalOptions = LayoutOptions.End;

                    ThumbnailContainerScroller.Orientation = ScrollOrientation.Vertical;
                    ThumbnailContainer.Orientation = StackOrientation.Vertical;
                    ThumbnailContainer.Padding = new Thickness(8);
                }
                // The thumbnail strip is rebuilt so the add tile and previewers pick up the new
                // orientation.
                SetupThumbnails();
            }
            // The base call runs on every size change, whether or not the orientation flipped.
            base.OnSizeAllocated(width, height);
        }
    }
}
