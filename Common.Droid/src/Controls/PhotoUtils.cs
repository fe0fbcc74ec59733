/*
 * Resizes, stores and orients photos on Android. CreatePhotoFile drives storage: it builds an
 * empty PhotoFile under the documents folder and writes a size-bounded image and a thumbnail
 * through SaveResizedBitmap. It then copies them into working files, reads EXIF data and releases
 * the source bitmap. SaveResizedBitmap sizes each image with GetScaledSize and picks PNG or JPEG
 * from the target extension. Separately, GetMatrix turns a content URI into a rotation matrix,
 * using the media store's orientation column first and the file's EXIF tag otherwise.
 */
using System;
using Android.Graphics;
using Common.Models;
using System.IO;
using Common.Droid.Utils;
using Android.Net;
using System.Drawing;
using Common.Extensions;
using Android.App;
using Android.Provider;
using Android.Database;
using Android.Media;
using ExifLib;

namespace Common.Droid.Controls
{
    public class PhotoUtils
    {
        /// <summary>
        /// The image is written to targetPath and then read back, so the returned bytes are exactly
        /// the compressed output on disk.
        /// </summary>
        public static byte[] SaveResizedImage(Bitmap originalImage, string targetPath)
        {
            //Get resized bitmap
            SaveResizedBitmap(originalImage, targetPath, PhotoFileConfiguration.QuadraticPhotoSideLength);

            //return it's bytes
            return File.ReadAllBytes(targetPath);
        }


        public static void SaveThumbnailImage(Bitmap originalImage, string targetPath)
        {
            // The thumbnail side length is converted from dp to pixels for this device, whereas
            // the full image passes its side length as pixels directly.
            SaveResizedBitmap(originalImage, targetPath, CommonUtils.PixelsFromDp(PhotoFileConfiguration.QuadraticThumbnailSideLength));
        }

        /// <summary>
        /// Order matters here: the folder must exist before any file is written, and both images
        /// come from the same source bitmap, which is disposed at the end, so callers must not use
        /// bitmapOriginal afterwards.
        /// </summary>
        public static PhotoFile CreatePhotoFile(Bitmap bitmapOriginal, PhotoFile.ImageTypeFormat imageType = 0) {
            //Get photo file structure
            PhotoFile photoFile = PhotoFile.CreateEmpty(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), imageType);

            //Create directory
            if (!System.IO.Directory.Exists(photoFile.PhotoFolderPath))
            {
                System.IO.Directory.CreateDirectory(photoFile.PhotoFolderPath);
            }

            // Save original image
            photoFile.EditedImageBytes = SaveResizedImage(bitmapOriginal, photoFile.OriginalImagePath);

            //Save thumbnail
            SaveThumbnailImage(bitmapOriginal, photoFile.ThumbnailImagePath);

            //Create temp copies
            System.IO.File.Copy(photoFile.ThumbnailImagePath, photoFile.ThumbnailImagePathTemp, true);
            // The edited and temp files start as exact copies of the saved image and thumbnail;
            // overwrite is true, so any existing files at those paths are replaced.
            System.IO.File.Copy(photoFile.OriginalImagePath, photoFile.EditedImagePath, true);
            System.IO.File.Copy(photoFile.OriginalImagePath, photoFile.EditedImagePathTemp, true);

            // EXIF is read from the resized bytes; when the reader returns null, ExifInfo becomes
            // null instead of throwing.
            photoFile.ExifInfo = ExifReader.ReadJpeg(new MemoryStream(photoFile.EditedImageBytes))?.ToKeyValuePairs();

            bitmapOriginal.Dispose();
            GC.Collect();

            return photoFile;
        }

        /// <summary>
        /// Fits srcBitmap to maxSideLength on its longer side and compresses it into targetPath,
        /// creating or overwriting the file; the same quality value goes to both formats, and
        /// Android ignores it for PNG.
        /// </summary>
        public static void SaveResizedBitmap(Bitmap srcBitmap, string targetPath, int maxSideLength)
        {
            var extention = PhotoFile.GetImageTypeForExtension(System.IO.Path.GetExtension(targetPath));

            var compressionType = extention == PhotoFile.ImageTypeFormat.Png ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg;

            var scaledSize = GetScaledSize(srcBitmap.Width, srcBitmap.Height, maxSideLength);

            Bitmap resizeBitmap = Bitmap.CreateScaledBitmap(srcBitmap, scaledSize.Width, scaledSize.Height, true);

            using (var stream = new FileStream(targetPath, FileMode.Create))
            {
                resizeBitmap.Compress(compressionType, PhotoFileConfiguration.JpegCompression_Android, stream);
            }

            // CreateScaledBitmap can return the source itself when the size is unchanged, so only
            // a new bitmap is recycled, leaving the caller's bitmap intact.
            if (resizeBitmap != srcBitmap)
            {
                resizeBitmap.Recycle();
                resizeBitmap.Dispose();
            }
        }

        /// <summary>
        /// The longer side becomes maxSideLength and the other side keeps the aspect ratio,
        /// truncated to an integer. For example, 4000x3000 at 1024 gives 1024x768, 3000x4000 gives
        /// 768x1024, and a square gives 1024 on both sides. Smaller images are scaled up the same
        /// way: 500x400 gives 1024x819.
        /// </summary>
        public static Size GetScaledSize(int srcWidth, int srcHeight, int maxSideLength)
        {
            int width;
            int height;

            if (srcHeight > srcWidth)
            {
                float aspectRatio = ((float)srcWidth / (float)srcHeight);
                height = maxSideLength;
                width = (int)(height * aspectRatio);
            }
            else
            {
                float aspectRatio = ((float)srcHeight / (float)srcWidth);
                width = maxSideLength;
                height = (int)(width * aspectRatio);
            }
            return new Size(width, height);
        }

        /// <summary>
        /// A nonzero media store orientation is taken as degrees and applied directly; zero, which
        /// also covers query failures, falls back to the EXIF tag, mapped by GetMatrix(int).
        /// </summary>
        public static Matrix GetMatrix(Android.Net.Uri photoUri) {
            int orientationInt = GetOrientationForContent(photoUri);

            if (orientationInt == 0)
            {
                orientationInt = GetOrientation(photoUri);
            }
            else
            {
                Android.Graphics.Matrix degreesMatrix = new Android.Graphics.Matrix();
                degreesMatrix.PreRotate(orientationInt);
                return degreesMatrix;
            }

            return GetMatrix(orientationInt);
        }

        public static Matrix GetMatrix(int orientationInt)
        {


            Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
            switch ((Orientation)orientationInt)
            {
                case Orientation.Rotate180:
                    matrix.PreRotate(180);
                    break;

                case Orientation.Rotate90:
                    matrix.PreRotate(90);
                    break;

                case Orientation.Rotate270:
                    matrix.PreRotate(270);
                    break;

                case Orientation.Undefined:
                case Orientation.Normal:
                case Orientation.FlipHorizontal:
                case Orientation.FlipVertical:
                case Orientation.Transpose:
                case Orientation.Transverse:
                    break;

                // Any value not among the listed cases gets a 90-degree rotation, while the flip
                // and transpose cases above get no transform.
                default:
                    matrix.PreRotate(90);
                    break;

            }
            return matrix;
        }

        public static int GetOrientationForContent(Android.Net.Uri photoUri)
        {
            ICursor cursor = null;

            try
            {
                // A failed query, an empty result, or a null cursor (whose MoveToFirst then
                // throws) all yield 0; a returned cursor is closed in finally.
                cursor = Application.Context.ContentResolver.Query(photoUri, new string[] { MediaStore.Images.ImageColumns.Orientation }, null, null, null);

                if (cursor.MoveToFirst())
                {
                    return cursor.GetInt(0);
                }

                return 0;
            }
            catch
            {
                return 0;
            }
            finally
            {
                cursor?.Close();
            }
        }

        static int GetOrientation(Android.Net.Uri uri)
        {
            ICursor cursor = null;
            try
            {
                string path = null;
                // The second colon-separated part of the document id is used as the media row id;
                // for example, image:42 selects row 42. That row's file path feeds ExifInterface,
                // which defaults to Normal when the tag is absent.
                var id = DocumentsContract.GetDocumentId(uri);
                var orientationStr = id.Split(':')[1];
                string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
                var selection = MediaStore.Images.Media.InterfaceConsts.Id + "=?";

                using (cursor = Application.Context.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, proj, selection, new string[] { orientationStr }, null))
                {
                    if (cursor.MoveToFirst())
                    {
                        var columnIndex = cursor.GetColumnIndex(proj[0]);
                        path = cursor.GetString(columnIndex);
                    }
                }

                var exif = new ExifInterface(path);
                var rotation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                return rotation;
            }
            catch
            {
                // URIs that are not documents, ids without a colon, and rows with no path all end
                // here and give 0.
                return 0;
            }
        }
    }


}
