/*
 * Represents one photo by up to five related file paths: the original, the edited copy, the
 * temporary edited copy, the thumbnail and the temporary thumbnail. It also holds the shapes drawn
 * on it and EXIF key/value pairs. CreateEmpty derives a fresh set of sibling paths under the
 * PhotoFiles folder. Copy duplicates the files on disk into such a new set, while Clone makes an
 * in-memory copy that keeps the same Guid and paths. The image type is always derived from the
 * extension of OriginalImagePath.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Models
{
    public class PhotoFile
    {
        public const string PHOTO_FOLDER = "PhotoFiles";

        /// <summary>
        /// Used only by Clone, so the Guid is not regenerated. PhotoShapes stays null until Clone
        /// assigns it.
        /// </summary>
        private PhotoFile()
        {
        }

        /// <summary>
        /// Every instance built here gets a new Guid. A null shape collection becomes an empty one,
        /// so DeleteShape and Clone can rely on PhotoShapes existing.
        /// </summary>
        public PhotoFile(string originalImagePath, string editedImagePath = null, string thumbnailpath = null,
            ObservableCollection<BaseShape> photoShapes = null, string editedImagePathTemp = null, string thumbnailpathTemp = null)
        {
            Guid = System.Guid.NewGuid().ToString();
            OriginalImagePath = originalImagePath;
            EditedImagePath = editedImagePath;
            ThumbnailImagePath = thumbnailpath;
            EditedImagePathTemp = editedImagePathTemp;
            ThumbnailImagePathTemp = thumbnailpathTemp;
            PhotoShapes = photoShapes ?? new ObservableCollection<BaseShape>();
        }

        public string Guid { get; set; }
        public string PhotoCaption { get; set; }

        public string OriginalImagePath { get; set; }
        public string EditedImagePath { get; set; }
        public string ThumbnailImagePath { get; set; }

        public string EditedImagePathTemp { get; set; }
        public string ThumbnailImagePathTemp { get; set; }
        public byte[] EditedImageBytes { get; set; }

        public ObservableCollection<BaseShape> PhotoShapes { get; set; }

        public bool IsEdited { get; set; }

        /// <summary>
        /// Recomputed on every read from OriginalImagePath. An unknown extension reports an error
        /// and yields JPEG.
        /// </summary>
        public ImageTypeFormat ImageType => GetImageTypeForExtension(Path.GetExtension(OriginalImagePath));
        public string FileExtension => GetExtensionForImageType(ImageType);
        public List<KeyValuePair<string, string>> ExifInfo { get; set; } = new List<KeyValuePair<string, string>>();

        public string PhotoFolderPath;
        public object LoadedBitmap;
        public string ReadOnlyPhotoCaption;
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Removes the most recently added shape, which works as a one-step undo. An empty
        /// collection is left as it is.
        /// </summary>
        public void DeleteShape()
        {
            var index = PhotoShapes.Count - 1;
            if (index >= 0)
                PhotoShapes.RemoveAt(index);
        }

        /// <summary>
        /// The new shape collection holds the same shape instances, except free-form shapes, which are
        /// copied with their own point list; adding or removing shapes on one side does not affect
        /// the other. EditedImageBytes is the same array reference.
        /// PhotoFolderPath, LoadedBitmap and IsReadOnly are not carried over and keep their
        /// defaults.
        /// </summary>
        public PhotoFile Clone()
        {
            var clone = new PhotoFile
            {
                Guid = Guid,
                PhotoCaption = PhotoCaption,
                OriginalImagePath = OriginalImagePath,
                EditedImagePath = EditedImagePath,
                ThumbnailImagePath = ThumbnailImagePath,
                EditedImagePathTemp = EditedImagePathTemp,
                ThumbnailImagePathTemp = ThumbnailImagePathTemp,
                EditedImageBytes = EditedImageBytes,
                IsEdited = IsEdited,
                ReadOnlyPhotoCaption = ReadOnlyPhotoCaption
            };
            var clonedShapes = new ObservableCollection<BaseShape>(PhotoShapes);

            for (var i = 0; i < clonedShapes.Count; i++)
            {
                if (clonedShapes[i] is FreeFormShape shape)
                {
                    clonedShapes[i] = new FreeFormShape { Points = new List<Point>(shape.Points), AllowDrawing = shape.AllowDrawing };
                }

            }

            clone.PhotoShapes = clonedShapes;

            // KeyValuePair is a struct, so each EXIF entry is copied into the clone's own list,
            // which the property initializer created.
            foreach (var item in ExifInfo)
            {
                clone.ExifInfo.Add(item);
            }
            return clone;
        }

        /// <summary>
        /// Creates a new set of files under the file-system root with the same extension as the
        /// original, and copies all five files with overwrite enabled. The result has a new Guid
        /// and path set, a separate byte array and the source's EXIF entries appended after
        /// CreateEmpty's defaults. Caption and shapes are not copied.
        /// </summary>
        public PhotoFile Copy()
        {
            var extension = Path.GetExtension(OriginalImagePath);
            var type = GetImageTypeForExtension(extension);

            var data = CreateEmpty(DependencyServiceFactory.FileSystem.RootFolderPath, type);

            DependencyServiceFactory.FileSystem.CopyFile(OriginalImagePath, data.OriginalImagePath, true);
            DependencyServiceFactory.FileSystem.CopyFile(EditedImagePath, data.EditedImagePath, true);
            DependencyServiceFactory.FileSystem.CopyFile(EditedImagePathTemp, data.EditedImagePathTemp, true);
            DependencyServiceFactory.FileSystem.CopyFile(ThumbnailImagePath, data.ThumbnailImagePath, true);
            DependencyServiceFactory.FileSystem.CopyFile(ThumbnailImagePathTemp, data.ThumbnailImagePathTemp, true);
            data.EditedImageBytes = EditedImageBytes?.ToArray();

            foreach (var item in ExifInfo)
            {
                data.ExifInfo.Add(item);
            }
            return data;
        }

        /// <summary>
        /// Preserves the order of the source collection and clones each item with the same rules as
        /// Clone.
        /// </summary>
        public static ObservableCollection<PhotoFile> CloneList(ICollection<PhotoFile> sourcePhotos)
        {
            var result = new ObservableCollection<PhotoFile>();
            foreach (var item in sourcePhotos)
            {
                result.Add(item.Clone());
            }
            return result;
        }


        /// <summary>
        /// Builds paths from one base name, made of the local time as yyyyMMdd_HHmmss, an
        /// underscore and the first six characters of a new GUID. The GUID part keeps two photos
        /// made in the same second apart. For base name N and PNG, the files are N.png,
        /// N_edited.png, N_edited_temp.png, N_thumbnail.png and N_thumbnail_temp.png.
        /// </summary>
        public static PhotoFile CreateEmpty(string baseFolder, ImageTypeFormat imageType)
        {

            var photoPath = Path.Combine(baseFolder, PHOTO_FOLDER);
            var fileNameNoExtension = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + System.Guid.NewGuid().ToString().Substring(0, 6);
            var extension = GetExtensionForImageType(imageType);

            var originalImagePath = Path.Combine(photoPath, fileNameNoExtension + extension);
            var editedImagePath = Path.Combine(photoPath, fileNameNoExtension + "_edited" + extension);
            var editedImagePathTemp = Path.Combine(photoPath, fileNameNoExtension + "_edited_temp" + extension);
            var thumbnailImagePath = Path.Combine(photoPath, fileNameNoExtension + "_thumbnail" + extension);
            var thumbnailImagePathTemp = Path.Combine(photoPath, fileNameNoExtension + "_thumbnail_temp" + extension);
            

            // This is the only place PhotoFolderPath is set. ExifInfo is replaced with the default
            // EXIF list.
            return new PhotoFile(originalImagePath, editedImagePath, thumbnailImagePath, editedImagePathTemp: editedImagePathTemp, thumbnailpathTemp: thumbnailImagePathTemp)
            {
                PhotoFolderPath = photoPath,
                ExifInfo = ExifExtensions.GetDefaultExifInfo()
            };
        }

        public enum ImageTypeFormat
        {
            JPEG = 0,
            PNG = 1,
            PDF = 2,
            Png = PNG,
            Transparent = PNG,
            Unspecified = JPEG
        }

        /// <summary>
        /// Any value outside the three members, such as an integer cast to the enum, throws.
        /// </summary>
        public static string GetExtensionForImageType(ImageTypeFormat type)
        {
            switch (type)
            {
                case ImageTypeFormat.JPEG:
                    return ".jpg";
                case ImageTypeFormat.PNG:
                    return ".png";
                case ImageTypeFormat.PDF:
                    return ".pdf";
                default:
                    throw new NotImplementedException();
            }
        }

        public static ImageTypeFormat GetImageTypeForExtension(string extension)
        {
            // Lowercasing and trimming dots from both ends makes ".JPG", "jpg" and "Jpeg" all map
            // to JPEG.
            switch (extension.ToLower().Trim('.'))
            {
                case "png":
                    return ImageTypeFormat.PNG;
                case "jpeg":
                case "jpg":
                    return ImageTypeFormat.JPEG;
                case "pdf":
                    return ImageTypeFormat.PDF;
                default:
                    CalbedexUtil.ReportError($"Unknown extension in GetImageTypeForExtension: {extension}");
                    return ImageTypeFormat.JPEG;
            }
        }
    }
}
