/*
 * Manages a form value made of photos: read-only ones are only viewed, and the rest are editable.
 * The cell calls AddImage, AddFromCamera and PhotoClicked, which by default point at this class's
 * handlers. These handlers check the count limit and permissions, then open an action sheet, the
 * camera page, the platform picker, a gallery or the annotation page modally on ParentPage. When a
 * page finishes, its handlers are removed and it is popped. Results replace Value with a new
 * ObservableCollection rather than changing the existing one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
    public class PhotoFormEntry : FormEntry<ObservableCollection<PhotoFile>>
    {
        public string SecondaryLabel;

        private readonly IEnumerable<ActionSheetItem> AdditionalChoices;

        public FileImageSource SecondaryIcon;
        public ContentPage ParentPage;
        public Action<bool> AddImage;
        public Action AddFromCamera;
        public Action<PhotoFile> PhotoClicked;
        public Action<PhotoFormEntry, ActionSheetItem, Action<List<PhotoFile>>> AdditionalChoiceClicked;

        /// <summary>
        /// The last editable photo, or null when Value is null or every photo is read-only; passed
        /// to the camera page.
        /// </summary>
        PhotoFile LatestPhoto => Value?.LastOrDefault(x => x.IsReadOnly == false);

        public PhotoFormEntry(ContentPage parent, System.ComponentModel.INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = "", params ActionSheetItem[] additionalChoices) :
            base(bindingContext, propertyName, visiblePropertyName)
        {
            ParentPage = parent;
            Label = L.T("Take photo");
            SecondaryLabel = L.T("Photo library");
            SecondaryIcon = "Photos.png";
            // With extra choices the secondary action opens a sheet that offers more than the
            // library, so it gets a general label and icon.
            if (additionalChoices != null && additionalChoices.Any())
            {
                SecondaryLabel = L.T("Add image");
                SecondaryIcon = "Photo.png";
            }
            // Defaults only; these are public fields, so a caller may replace them.
            AddImage = AddImage_Tapped;
            AddFromCamera = AddPhotoFromCamera_Tapped;
            PhotoClicked = Image_Tapped;
            AdditionalChoices = additionalChoices;
        }

        public PhotoFormEntry(ContentPage parent, System.ComponentModel.INotifyPropertyChanged bindingContext, string propertyName, params ActionSheetItem[] additionalChoices) :
            this(parent, bindingContext, propertyName, "", additionalChoices)
        {
        }

        public override Cell GetCell()
        {
            var cell = new PhotoCell(this);

            SetAccessoryType(cell);

            return cell;
        }

        void Image_Tapped(PhotoFile photo)
        {
            // A read-only PDF is opened by URI outside the app; other read-only files open in the
            // gallery.
            if (photo.IsReadOnly)
            {
                if (photo.ImageType == PhotoFile.ImageTypeFormat.PDF)
                {
                    Device.OpenUri(new Uri(photo.OriginalImagePath));
                    return;
                }
                ShowImage(photo.OriginalImagePath);
                return;
            }

            // Only editable photos go to the annotation page, with the tapped one preselected.
            var selectedPhotos = Value.Where(x => x.IsReadOnly == false).ToList();
            ShowAnnotationPage(selectedPhotos, photo);
        }

        void AddImage_Tapped(bool includeCamera)
        {
            Analytics.TrackEvent("Photo", includeCamera ? "Add image directly clicked" : "Add image clicked", "PhotoFormEntry");
            // The count check runs before any choice is offered, so a full set never reaches the
            // sheet.
            if (IsValidAmount(Value) == false)
            {
                return;
            }

            // Camera results are appended directly through UpdatePhotos; the edit path sends them
            // through annotation first.
            ShowActionSheet(LatestPhoto, includeCamera, UpdatePhotos, list => EditPhotos(list));
        }

        void AddPhotoFromCamera_Tapped()
        {
            Analytics.TrackEvent("Photo", "Add photo directly clicked", "PhotoFormEntry");
            if (IsValidAmount(Value) == false)
            {
                return;
            }
            TakePhoto(LatestPhoto, UpdatePhotos, list => EditPhotos(list));
        }

        public async void ShowActionSheet(PhotoFile latestPhoto, bool includeCamera, Action<List<PhotoFile>> finishClicked, Action<List<PhotoFile>> editClicked)
        {
            var takePhoto = new ActionSheetItem(L.T("Take photo"), ImageSource.FromFile("Camera.png"));
            var photoGallery = new ActionSheetItem(L.T("Photo library"), ImageSource.FromFile("Photos.png"));

            var additionalChoices = AdditionalChoices ?? new List<ActionSheetItem>();

            var options = new List<ActionSheetItem> { photoGallery };
            if (includeCamera)
            {
                options.Insert(0, takePhoto);
            }
            options.AddRange(additionalChoices);

            // With no camera and no extra choices, only the library remains, so the sheet is
            // skipped and the picker opens directly.
            ActionSheetItem choice = options.Count == 1 ? options.FirstOrDefault() : await ActionSheet.Show(options);

            // Choices are compared by reference; a result that matches none of the options does
            // nothing.
            if (choice == takePhoto)
            {
                TakePhoto(latestPhoto, finishClicked, editClicked);
            }
            else if (choice == photoGallery)
            {
                PickPhoto(editClicked);
            }
            else if (additionalChoices.Contains(choice))
            {
                // The handler gets editClicked, so photos it produces go through the annotation
                // page like library picks.
                AdditionalChoiceClicked.Invoke(this, choice, editClicked);
            }
        }

        /// <summary>
        /// Appends new photos after all existing ones, read-only ones included, with no annotation
        /// step.
        /// </summary>
        void UpdatePhotos(IEnumerable<PhotoFile> photos)
        {
            var currentPhotos = new List<PhotoFile>(Value ?? Enumerable.Empty<PhotoFile>());
            currentPhotos.AddRange(photos);

            Value = new ObservableCollection<PhotoFile>(currentPhotos);
        }

        /// <summary>
        /// Existing editable photos plus the new ones are opened together, with the last one
        /// selected; that is the newest photo when any were added.
        /// </summary>
        void EditPhotos(IEnumerable<PhotoFile> newPhotos)
        {
            var photos = Value?.Where(x => x.IsReadOnly == false).ToList() ?? new List<PhotoFile>();
            photos.AddRange(newPhotos);
            ShowAnnotationPage(photos, photos.LastOrDefault());
        }

        void ShowImage(string imageUrl)
        {
            // The gallery lists only read-only, non-PDF photos with their captions; imageUrl picks
            // the starting image.
            var galleryItems = Value.Where(x => x.IsReadOnly == true && x.ImageType != PhotoFile.ImageTypeFormat.PDF).Select(x => new GalleryItem(x.OriginalImagePath, x.ReadOnlyPhotoCaption)).ToList();
            var galleryPage = new GalleryPage(imageUrl, galleryItems);
            galleryPage.Closed += GalleryPage_Closed;
            ParentPage.Navigation.PushModalAsyncFixed(galleryPage);
        }

        void GalleryPage_Closed(object sender, EventArgs e)
        {
            (sender as GalleryPage).Closed -= GalleryPage_Closed;
            ParentPage.Navigation.PopModalAsyncFixed();
        }

        void ShowAnnotationPage(ICollection<PhotoFile> photos, PhotoFile selectedPhoto = null)
        {
            var page = new PhotoAnnotationPage(new PhotoAnnotationViewModel(photos, selectedPhoto), this);
            page.PhotosSaved += OnPhotosEdited;
            page.Cancelled += OnCancelled;

            ParentPage.Navigation.PushModalAsyncFixed(page);
        }

        void OnPhotosEdited(object sender, ObservableCollection<PhotoFile> editedPhotos)
        {
            ((PhotoAnnotationPage)sender).PhotosSaved -= OnPhotosEdited;
            ((PhotoAnnotationPage)sender).Cancelled -= OnCancelled;


            // Read-only photos are kept first, and the saved set replaces all editable ones, so a
            // photo removed in the annotation page leaves Value.
            var photos = new List<PhotoFile>(Value?.Where(x => x.IsReadOnly == true) ?? Enumerable.Empty<PhotoFile>());
            photos.AddRange(editedPhotos);
            Value = new ObservableCollection<PhotoFile>(photos);

            ParentPage.Navigation.PopModalAsyncFixed();
        }

        void OnCancelled(object sender, EventArgs e)
        {
            ((PhotoAnnotationPage)sender).PhotosSaved -= OnPhotosEdited;
            ((PhotoAnnotationPage)sender).Cancelled -= OnCancelled;
            ParentPage.Navigation.PopModalAsyncFixed();
        }

        /// <summary>
        /// Camera permission is requested first; if it is refused, the settings alert is shown and
        /// no page opens.
        /// </summary>
        async void TakePhoto(PhotoFile latestPhoto, Action<List<PhotoFile>> finishClicked, Action<List<PhotoFile>> editClicked)
        {
            if (await PermissionUtil.RequestPermission(Permission.Camera) == false)
            {
                ShowPermissionDeniedAlert(PhotoMediaType.Camera);
                return;
            }

            var photoPage = new AddPhotoPage(latestPhoto);

            // The handlers are declared as null first so each lambda can refer to all three and
            // remove them; whichever event fires, the page is used once.
            EventHandler<List<PhotoFile>> onFinished = null;
            EventHandler<List<PhotoFile>> onEditClicked = null;
            EventHandler OnCancelled = null;

            OnCancelled = (sender, args) =>
            {
                photoPage.Finished -= onFinished;
                photoPage.Cancelled -= OnCancelled;
                photoPage.EditClicked -= onEditClicked;
                ParentPage.Navigation.PopModalAsyncFixed();
            };

            onFinished = (s1, photos) =>
            {
                photoPage.Finished -= onFinished;
                photoPage.Cancelled -= OnCancelled;
                photoPage.EditClicked -= onEditClicked;

                // The camera page is popped before the callback runs, so a follow-on annotation
                // page is pushed over the parent page.
                ParentPage.Navigation.PopModalAsyncFixed();
                finishClicked.Invoke(photos.ToList());
            };

            onEditClicked = (s3, photos) =>
            {
                photoPage.Finished -= onFinished;
                photoPage.Cancelled -= OnCancelled;
                photoPage.EditClicked -= onEditClicked;
                ParentPage.Navigation.PopModalAsyncFixed();
                editClicked.Invoke(photos.ToList());
            };

            photoPage.Finished += onFinished;
            photoPage.Cancelled += OnCancelled;
            photoPage.EditClicked += onEditClicked;

            await ParentPage.Navigation.PushModalAsyncFixed(photoPage);
        }

        async void PickPhoto(Action<List<PhotoFile>> callback)
        {
            Analytics.TrackView("PhotoGallery");
            // The permission requested comes from CalbedexUtil.OnPlatform; if it is refused, an
            // alert is shown and the picker stays closed. The picker hands its photos to callback.
            if (await PermissionUtil.RequestPermission(CalbedexUtil.OnPlatform(Permission.PhotoGallery, Permission.Storage, Permission.Storage)) == false)
            {
                ShowPermissionDeniedAlert(PhotoMediaType.Photos);
                return;
            }

            DependencyServiceFactory.PhotoUtil.ShowPhotoPicker(callback);
        }

        public async void ShowPermissionDeniedAlert(PhotoMediaType media)
        {
            // The camera message is the default; any media other than Photos keeps it.
            string message = L.T("Allow the app to access your Camera in order to take photos. Change permission in Settings and try again.");
            if (media == PhotoMediaType.Photos)
            {
                message = L.T("Allow the app to access your Photos in order to add photos. Change permission in Settings and try again.");
            }

            // DisplayAlert returns true for the accept button, here "Open Settings".
            if (await ParentPage.DisplayAlert(L.T("Access denied"), message, L.T("Open Settings"), L.T("Cancel")))
            {
                PermissionUtil.OpenPermissionSettings();
            }
        }

        public static bool IsValidAmount(IEnumerable<PhotoFile> photos, bool finalCheck = false)
        {
            // Counts only non-null editable photos; a null collection counts as zero.
            return IsValidAmount(photos?.Count(x => x != null && x.IsReadOnly == false) ?? 0, finalCheck);
        }

        public static bool IsValidAmount(int currentCount, bool finalCheck = false)
        {
            // The limit is read from translated text; it is treated as no limit when that text is
            // blank, equals the key itself, or is not an integer.
            var maxPhotosString = L.T("calbedex_app_photos_max_limit");
            int maxPhotos;
            if (string.IsNullOrWhiteSpace(maxPhotosString) || maxPhotosString == "calbedex_app_photos_max_limit" || !int.TryParse(maxPhotosString, out maxPhotos))
            {
                return true;
            }

            // With a maximum of 10, the pre-add check refuses at 10, because there is no room
            // left. The final check allows 10 and refuses 11, adding the current total to the
            // message.
            var tooMany = finalCheck ? currentCount > maxPhotos : currentCount >= maxPhotos;
            if (tooMany)
            {
                string message = $"{string.Format(L.T("You can add a maximum of {0} images at a time."), maxPhotos)}";
                if (finalCheck)
                {
                    message += " " + $"{string.Format(L.T("Current total is {0}.\nPlease delete the excess photos and try again."), currentCount)}";
                }

                // The alert is not awaited, so false is returned while it is still showing.
                Application.Current.MainPage.DisplayAlert(L.T("Limit exceeded"), message, L.T("OK"));
                return false;
            }

            return true;
        }
    }
}
