/*
 * View model for annotating photos, working on a deep copy of the photos so edits can be thrown
 * away. SelectedPhoto is the single photo whose shape collection is watched; its shape count
 * drives HasShapes and the undo button opacity. DeleteSelectedPhoto removes the current photo from
 * the copy and moves the selection, and OnPhotoIsSavedAndReady lets the view announce a saved
 * photo to listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Common.Controls;
using Common.Models;

namespace Common.ViewModels
{
    public class PhotoAnnotationViewModel : ViewModelBase
    {
        public event EventHandler<PhotoFile> PhotoIsSavedAndReady;

        /// <summary>
        /// Holds the cloned photos, not the caller's instances, so changes here do not reach the
        /// originals until the caller copies them back.
        /// </summary>
        public ObservableCollection<PhotoFile> Photos { get; set; }

        private PhotoFile selectedPhoto;

        public PhotoFile SelectedPhoto
        {
            get
            {
                return selectedPhoto;
            }
            set 
            {
                // Unhooks the previous photo so shape changes on a photo that is no longer
                // selected do not update HasShapes.
                if (selectedPhoto != null)
                {
                    selectedPhoto.PhotoShapes.CollectionChanged -= PhotoShapes_Changed;
                }
                selectedPhoto = value;
                // The new value must not be null, since its shape collection is read here.
                selectedPhoto.PhotoShapes.CollectionChanged += PhotoShapes_Changed;
                // Recomputes HasShapes immediately so the undo button matches the newly selected
                // photo.
                PhotoShapes_Changed();
                OnPropertyChanged("SelectedPhoto");
            }
        }


        private EditMode currentEditMode;
        public EditMode CurrentEditMode
        {
            get { return currentEditMode; }
            set
            {
                currentEditMode = value;
                OnPropertyChanged("CurrentEditMode");
            }
        }

        private bool hasShapes;
        public bool HasShapes
        {
            get { return hasShapes; }
            set
            {
                hasShapes = value;
                OnPropertyChanged("HasShapes");
                // The undo button is fully opaque when there are shapes and dimmed to 0.3 when
                // there are none.
                UndoButtonOpacity = HasShapes ? 1 : 0.3;
            }
        }

        private double undoButtonOpacity;
        public double UndoButtonOpacity
        {
            get { return undoButtonOpacity; }
            set
            {
                undoButtonOpacity = value;
                OnPropertyChanged("UndoButtonOpacity");
            }
        }

        public PhotoAnnotationViewModel(ICollection<PhotoFile> photos, PhotoFile selectedPhoto = null) 
        {
            // NB: Always make a deep copy of the livePhotos, because we might not save the changes, so we do not want to affect the live photos.
            Photos = PhotoFile.CloneList(photos);


            // Matches on OriginalImagePath because the clones are new objects; without a match the
            // first photo is selected.
            var photo = Photos.FirstOrDefault(p => p.OriginalImagePath == selectedPhoto?.OriginalImagePath);

            SelectedPhoto = photo ?? Photos.FirstOrDefault();
        }

        /// <summary>
        /// Returns true only when the deleted photo was the last one; the selection then keeps
        /// pointing at the removed photo.
        /// </summary>
        public bool DeleteSelectedPhoto() 
        {
            var isEmpty = false;
            if (SelectedPhoto != null) 
            {
                // The selected photo is located by OriginalImagePath to find its index in the
                // collection.
                var selected = Photos.FirstOrDefault(p => p.OriginalImagePath == SelectedPhoto.OriginalImagePath);
                var index = Photos.IndexOf(selected);  
                Photos.RemoveAt(index);

                // Selects the previous photo after a delete; deleting index 2 of 3 selects index
                // 1.
                if (index > 0) 
                {
                    SelectedPhoto = Photos[index - 1];
                } 
                else 
                {

                    // Deleting the first photo selects the new first one if any remain.
                    if (Photos.Any()) 
                    {
                        SelectedPhoto = Photos.FirstOrDefault();
                    }
                    else 
                    {
                        isEmpty = true;
                    }
                }
            }
            return isEmpty;
        }

        public void OnPhotoIsSavedAndReady(PhotoFile e)
        {
            PhotoIsSavedAndReady?.Invoke(this, e);
        }

        /// <summary>
        /// Defaults allow calling this directly as well as from the CollectionChanged event.
        /// </summary>
        void PhotoShapes_Changed(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            HasShapes = SelectedPhoto.PhotoShapes.Any();
        }
    }
}
