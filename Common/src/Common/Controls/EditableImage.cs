/*
 * The canvas for drawing arrows, boxes, free lines and text on a photo. The platform view draws
 * the shapes in CurrentEditingMode with StrokeColor and StrokeWidth; the page asks it through
 * OnDeleteShape, OnSaveChanges, OnSavePhotos and OnSaveToAlbum, and it answers through
 * OnPhotoEdited and OnPhotosSaved.
 */
using System;
using System.Collections.Generic;
using Common.Models;
using Xamarin.Forms;

namespace Common.Controls
{
	public class EditableImage : View
	{
		public static readonly BindableProperty PhotoProperty = BindableProperty.Create(nameof(Photo), typeof(PhotoFile), typeof(EditableImage), null);
		public PhotoFile Photo
		{
			get { return (PhotoFile)GetValue(PhotoProperty); }
			set { SetValue(PhotoProperty, value); }
		}

		public static readonly BindableProperty PhotosProperty = BindableProperty.Create(nameof(Photos), typeof(IList<PhotoFile>), typeof(EditableImage), null);
		public IList<PhotoFile> Photos
		{
			get { return (IList<PhotoFile>)GetValue(PhotosProperty); }
			set { SetValue(PhotosProperty, value); }
		}

		public static readonly BindableProperty CurrentEditingModeProperty = BindableProperty.Create(nameof(CurrentEditingMode), typeof(EditMode), typeof(EditableImage), EditMode.Arrow);
		public EditMode CurrentEditingMode
		{
			get { return (EditMode)GetValue(CurrentEditingModeProperty); }
			set { SetValue(CurrentEditingModeProperty, value); }
		}

		public Color StrokeColor { get; set; } = Color.Red;
		public float StrokeWidth { get; set; } = 4;

		/// <summary>Requests to the platform view.</summary>
		public event EventHandler DeleteShape, SaveChanges, SavePhotos, SaveToAlbum, SaveSignatureCropped;

		/// <summary>Answers of the platform view.</summary>
		public event EventHandler PhotosSaved;
		public event EventHandler<PhotoFile> PhotoEdited;

		public void OnDeleteShape() => DeleteShape?.Invoke(this, EventArgs.Empty);

		public void OnSaveChanges() => SaveChanges?.Invoke(this, EventArgs.Empty);

		public void OnSavePhotos() => SavePhotos?.Invoke(this, EventArgs.Empty);

		public void OnSaveToAlbum() => SaveToAlbum?.Invoke(this, EventArgs.Empty);

		public void OnPhotosSaved(object sender, EventArgs e) => PhotosSaved?.Invoke(this, e);

		public void OnPhotoEdited(object sender, PhotoFile photo) => PhotoEdited?.Invoke(this, photo);
	}
}
