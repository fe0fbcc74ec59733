/*
 * View model for a photo capture screen that tracks finished photos in Photos and photos still
 * being processed in a pending counter. Callers bracket each capture with IncrementPendingPhotos
 * and DecrementPendingPhotos, then call AddPhoto with the result; the counter drives IsBusy, and
 * the thumbnail, count label and finish button label are re-notified after each change.
 * GetPhotoList hands back the collected photos without null entries.
 */
using Common.Models;
using Common.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Common.ViewModels
{
    public class AddPhotoViewModel : ViewModelBase
    {
		/// <summary>
		/// Changed only through Interlocked so increments and decrements from different threads are
		/// not lost.
		/// </summary>
		private int PendingPhotos;

		/// <summary>
		/// Counts capture taps and is never decremented here, so it can be larger than the number
		/// of photos actually added.
		/// </summary>
		public int TakePhotoButtonClickedCount = 0;

		/// <summary>
		/// With a null lastPhoto and an empty collection the thumbnail starts as null.
		/// </summary>
		public AddPhotoViewModel(PhotoFile lastPhoto)
		{
			UpdateUI(lastPhoto);
		}

		public bool ShowEdit
		{
			get
			{
				// Editing is offered only when nothing is pending and there is something to edit,
				// either a collected photo or a thumbnail.
				return !IsBusy && (Photos.Count > 0 || !string.IsNullOrWhiteSpace(ImageThumbnail));
			}
		}

		public bool HasPendingPhotos
		{
			get
			{
				return PendingPhotos > 0;
			}
		}

		public bool HasPhotos
		{
			get
			{
				// Pending photos count too, so the finish button reads Done while captures are
				// still in progress.
				return Photos.Count > 0 || HasPendingPhotos;
			}
		}

		public string PhotosCount
		{
			get
			{
				// Zero or fewer taps shows an empty string rather than "0".
				if (TakePhotoButtonClickedCount <= 0)
				{
					return string.Empty;
				}
				else
				{
					return TakePhotoButtonClickedCount.ToString();
				}
			}
		}

		public string FinishButtonLabel
		{
			get
			{
				if (HasPhotos)
				{
					return L.T("Done");
				}
				else
				{
					return L.T("Cancel");
				}
			}
		}

		/// <summary>
		/// Bigger on tablets
		/// </summary>
		public double FinishButtonFontSize
		{
			get
			{
				// Medium on phones and Large on every other idiom.
				return Device.GetNamedSize(Device.Idiom == TargetIdiom.Phone ? NamedSize.Medium : NamedSize.Large, typeof(Label));
			}
		}

		private string _ImageThumbnail;
		/// <summary>
		/// Hides the base class member of the same name, so bindings to this view model use this
		/// backing field.
		/// </summary>
		public new string ImageThumbnail
		{
			get
			{
				return _ImageThumbnail;
			}
			set
			{
				_ImageThumbnail = value;
				OnPropertyChanged("ImageThumbnail");
			}
		}

		/// <summary>
		/// A public field, so replacing it raises no change notification; callers are expected to
		/// go through AddPhoto.
		/// </summary>
		public ObservableCollection<PhotoFile> Photos = new ObservableCollection<PhotoFile>();

		public void AddPhoto(PhotoFile photo)
		{
			Photos.Add(photo);
			UpdateUI(photo);
		}

		/// <summary>
		/// Skips redundant updates; ShowEdit is re-notified because it depends on IsBusy.
		/// </summary>
		void SetBusy(bool isBusy)
		{
			if (IsBusy == isBusy)
			{
				return;
			}
			IsBusy = isBusy;
			OnPropertyChanged("ShowEdit");
		}

		void UpdateUI(PhotoFile photo = null)
		{
			// Prefers the photo just passed in, then the last collected photo; null if neither
			// exists.
			ImageThumbnail = photo?.ThumbnailImagePathTemp ?? Photos.LastOrDefault()?.ThumbnailImagePathTemp;

			OnPropertyChanged("PhotosCount");
			OnPropertyChanged("ShowEdit");
			OnPropertyChanged("FinishButtonLabel");
		}

		public void IncrementPendingPhotos()
		{
			TakePhotoButtonClickedCount++;
			// Increments the pending counter atomically before HasPendingPhotos is read, so busy
			// is set from the updated value.
			Interlocked.Increment(ref PendingPhotos);
			SetBusy(HasPendingPhotos);
			OnPropertyChanged("PhotosCount");
			OnPropertyChanged("FinishButtonLabel");
		}

		/// <summary>
		/// Must be paired with an earlier IncrementPendingPhotos; busy clears only when the counter
		/// reaches zero.
		/// </summary>
		public void DecrementPendingPhotos()
		{
			Interlocked.Decrement(ref PendingPhotos);
			SetBusy(HasPendingPhotos);
			OnPropertyChanged("FinishButtonLabel");
		}

		public List<PhotoFile> GetPhotoList()
		{
			// Null entries are dropped and the mismatch is reported, so callers always receive a
			// list without nulls.
			var filteredPhotos = Photos.Where(x => x != null).ToList();
			if (filteredPhotos.Count != Photos.Count)
			{
				CalbedexUtil.ReportError($"AddPhotoPage photos has a null PhotoFile which should not happen. Photos.Count={Photos.Count}, filteredPhotos.Count={filteredPhotos.Count}");
			}
			return filteredPhotos;
		}
	}
}
