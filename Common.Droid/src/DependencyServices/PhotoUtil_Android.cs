/*
 * Creates PhotoFile objects from raw bytes, from composed screenshots, from blank transparent
 * canvases and from gallery picks, and writes byte arrays to JPEG files. Decoded or composed
 * bitmaps go through PhotoUtils.CreatePhotoFile. Gallery images are first downsampled, then
 * rotated with a matrix from PhotoUtils.GetMatrix, and also get their EXIF data read. Picker
 * results arrive through the activity's StartActivity callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using Environment = System.Environment;
using File = System.IO.File;
using ImageView = Android.Widget.ImageView;
using ExifLib;
using Common.Droid.Utils;
using Android.Runtime;
using AndroidApp = Android.App.Application;
using Matrix = Android.Graphics.Matrix;

namespace Common.Droid.DependencyServices
{
    public class PhotoUtil_Android : IPhotoUtil
    {
        public PhotoFile Create2D3DDrawingPhotoFile(byte[] tileViewScreenshotBytes, byte[] cubeViewScreenshotBytes, bool isScreenHorizontalLayout)
        {
            Bitmap dst = null;

            if (cubeViewScreenshotBytes == null)
            {
                // Without a cube screenshot the tile screenshot becomes the result unchanged.
                dst = BitmapFactory.DecodeByteArray(tileViewScreenshotBytes, 0, tileViewScreenshotBytes.Length);
            }
            else
            {
                Bitmap tilesBitmap = BitmapFactory.DecodeByteArray(tileViewScreenshotBytes, 0, tileViewScreenshotBytes.Length);
                Bitmap cubeBitmap = BitmapFactory.DecodeByteArray(cubeViewScreenshotBytes, 0, cubeViewScreenshotBytes.Length);

                // Vertical layout
                int newWidth = tilesBitmap.Width;
                // By default the cube is stacked below the tiles. With tiles 800x600 and cube
                // 800x400 the canvas is 800x1000, and the cube is drawn at y=600.
                int newHeight = tilesBitmap.Height + cubeBitmap.Height;
                float cubeCooridinateX = 0;
                float cubeCooridinateY = tilesBitmap.Height;

                if (isScreenHorizontalLayout)
                {
                    // In horizontal layout the cube goes to the right, and height is the taller of
                    // the two. With tiles 800x600 and cube 400x500 the canvas is 1200x600, and the
                    // cube is drawn at x=800.
                    newWidth = tilesBitmap.Width + cubeBitmap.Width;
                    newHeight = Math.Max(tilesBitmap.Height,cubeBitmap.Height);
                    cubeCooridinateX = tilesBitmap.Width;
                    cubeCooridinateY = 0;
                }

                // A new ARGB_8888 bitmap starts fully transparent, so any area not covered by
                // either screenshot stays transparent.
                dst = Bitmap.CreateBitmap(AndroidApp.Context.Resources.DisplayMetrics, newWidth, newHeight, Bitmap.Config.Argb8888);
                Canvas comboImage = new Canvas(dst);

                comboImage.DrawBitmap(tilesBitmap, 0, 0, null);
                comboImage.DrawBitmap(cubeBitmap, cubeCooridinateX, cubeCooridinateY, null);
            }

            // Return
            PhotoFile photoFile = PhotoUtils.CreatePhotoFile(dst, PhotoFile.ImageTypeFormat.Unspecified);
            return photoFile;
        }

        public PhotoFile CreateTransparentPhotoFile(int width, int height)
        {
            // No pixels are drawn, so the bitmap stays fully transparent; PhotoFile is told so
            // through the Transparent format.
            Bitmap backgroundImage = Bitmap.CreateBitmap(AndroidApp.Context.Resources.DisplayMetrics, width, height, Bitmap.Config.Argb8888);
            PhotoFile photoFile = PhotoUtils.CreatePhotoFile(backgroundImage, PhotoFile.ImageTypeFormat.Transparent);
            return photoFile;
        }

        public PhotoFile CreatePhotoFile(byte[] imageBytes, PhotoFile.ImageTypeFormat imageFormat = PhotoFile.ImageTypeFormat.Unspecified)
        {
            Bitmap originalBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            // DecodeByteArray returns null for data it cannot read as an image, and that null is
            // passed on to the caller.
            if (originalBitmap == null)
            {
                return null;
            }

            PhotoFile PhotoFile = PhotoUtils.CreatePhotoFile(originalBitmap, imageFormat);
            return PhotoFile;
        }

        public void ShowPhotoPicker(Action<List<PhotoFile>> completeHandler)
        {
            Intent pickerIntent = new Intent(Intent.ActionPick);
            pickerIntent.SetType("image/*");
            // Multiple selection is allowed, so results can come back either in Data or in
            // ClipData.
            pickerIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            pickerIntent.SetAction(Intent.ActionGetContent);
            ExtentedFormsAppCompatActivity activity = (ExtentedFormsAppCompatActivity)Forms.Context;

            activity.StartActivity(pickerIntent, (requestCode, resultCode, intent) =>
            {
                if (intent != null)
                {
                    var photoFiles = new List<PhotoFile>();

                    ClipData clipData = intent.ClipData;
                    // Data holds a single pick, and ClipData holds several picks. Images that fail
                    // to load are skipped one by one.
                    if (intent.Data != null)
                    {
                        PhotoFile photoFile = GetPhotoFromUri(intent.Data);
                        if (photoFile != null)
                        {
                            photoFiles.Add(photoFile);
                        }
                    }
                    else if (clipData != null)
                    {
                        for (int i = 0; i < clipData.ItemCount; i++)
                        {
                            ClipData.Item item = clipData.GetItemAt(i);
                            PhotoFile photoFile = GetPhotoFromUri(item.Uri);
                            if (photoFile != null)
                            {
                                photoFiles.Add(photoFile);
                            }
                        }
                    }
                    // When every pick fails, or nothing comes back, the handler is not called at
                    // all.
                    if (photoFiles.Any())
                    {
                        completeHandler.Invoke(photoFiles);
                    }
                }
            });
        }

        /// <summary>
        /// Each decode consumes its stream, so the URI is opened three times: once for bounds, once
        /// for pixels and once for EXIF. Any exception is reported, and the method returns null.
        /// </summary>
        private static PhotoFile GetPhotoFromUri(Android.Net.Uri uri)
        {
            try
            {
                // Decode only size of image first for properly scaling
                BitmapFactory.Options options = new BitmapFactory.Options {InJustDecodeBounds = true};
                using (var boundsStream = AndroidApp.Context.ContentResolver.OpenInputStream(uri))
                {
                    BitmapFactory.DecodeStream(boundsStream, null, options);
                }

                // height and width values are set to maximum amount
                int scale = 1;
                // Images within QuadraticPhotoSideLength on both sides are decoded at full size
                // with scale 1.
                if (options.OutHeight > PhotoFileConfiguration.QuadraticPhotoSideLength || options.OutWidth > PhotoFileConfiguration.QuadraticPhotoSideLength)
                {
                    // The shorter side is divided by the side length, so the short side stays at
                    // least that long after downsampling. For example, with a side length of 1000,
                    // a 4000x3000 image gives 3000/1000 = 3.
                    scale = options.OutWidth > options.OutHeight
                        ? options.OutHeight / PhotoFileConfiguration.QuadraticPhotoSideLength
                        : options.OutWidth / PhotoFileConfiguration.QuadraticPhotoSideLength;
                }

                // Decode with scale value
                options.InSampleSize = scale;
                // The second pass decodes real pixels, using the sample size computed from the
                // bounds pass.
                options.InJustDecodeBounds = false;
                Bitmap bitmap;
                using (var bitmapStream = AndroidApp.Context.ContentResolver.OpenInputStream(uri))
                {
                    bitmap = BitmapFactory.DecodeStream(bitmapStream, null, options);
                }

                // The bitmap is redrawn through the matrix PhotoUtils derives for the URI, with
                // filtering enabled for smoother results.
                bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, PhotoUtils.GetMatrix(uri), true);

                PhotoFile photoFile = PhotoUtils.CreatePhotoFile(bitmap, PhotoFile.ImageTypeFormat.Unspecified);
                // A new stream is opened for the EXIF read because the pixel stream is already
                // consumed. An image without readable JPEG EXIF makes this throw, and the whole
                // pick is dropped.
                using (var exifStream = AndroidApp.Context.ContentResolver.OpenInputStream(uri))
                {
                    photoFile.ExifInfo = ExifReader.ReadJpeg(exifStream).ToKeyValuePairs();
                }
                return photoFile;
            }
            catch (Exception e)
            {
                // The error is reported, and null tells ShowPhotoPicker to skip this image.
                CalbedexUtil.ReportError(e);
                return null;
            }
        }

        public Task<bool> HasCameraPermission()
        {
            // Camera and gallery access are always reported as granted here; runtime permissions
            // are handled by the permission service.
            return Task.FromResult(true);
        }

        public Task<bool> HasPhotoGalleryPermission()
        {
            return Task.FromResult(true);
        }

        public string GetApplicationSettingsURL()
        {
            // Android has no settings URL to return, so any caller gets NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts a picture byteArray into a jpeg and saves it on disk in the Personal directory.
        /// </summary>
        /// <param name="bytes">Byte array containing a photo image.</param>
        /// <returns>The Path to the jpeg.</returns>
        public string GetImagePath(byte[] bytes)
        {
            string localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // The timestamp to the second plus six GUID characters keeps names unique even for
            // several saves within the same second.
            string fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + System.Guid.NewGuid().ToString().Substring(0, 6) + ".jpg";
            string filePath = System.IO.Path.Combine(localPath, fileName);

            // In order to build the image file, we need to decode the byte array (which is commonly used to return an image from a controller)
            Bitmap bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            using (var os = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                // Quality 100 is the highest JPEG quality setting, though JPEG compression is
                // still lossy.
                bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, os);
                return filePath;
            }
        }
    }
}
