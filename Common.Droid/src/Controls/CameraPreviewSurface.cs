/*
 * Wraps camera 0 in a surface view that opens it on construction, sizes itself from a near-square
 * preview size, and restarts the preview with matching orientation whenever the surface changes. A
 * tap switches to one-shot auto focus on a box around the touch point, and the focus callback then
 * returns the camera to continuous focus. A capture decodes the JPEG on a worker thread, crops it
 * to a rotated square, attaches EXIF read from the original bytes and raises PhotoSaved. A refused
 * or failed capture raises the same event with null. OnMeasure must run before SurfaceChanged,
 * which reads the sizes it picks.
 */
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Common.Droid.Utilities;
using Common.Droid.Utils;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using ExifLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Common.Droid.Controls
{
    public class CameraPreviewSurface : SurfaceView, ISurfaceHolderCallback, Android.Hardware.Camera.IPictureCallback, Android.Hardware.Camera.IAutoFocusCallback
    {
        /// <summary>
        /// Passed both to Open and to GetCameraInfo, so the orientation math always refers to the
        /// opened camera.
        /// </summary>
        private const int CAMERA_ID = 0;
        private static string TAG = "CameraPreview";
        private Android.Hardware.Camera Camera;
        private IList<Android.Hardware.Camera.Size> SupportedPreviewSizes;
        private IList<Android.Hardware.Camera.Size> SupportedPictureSizes;
        private Android.Hardware.Camera.Size OptimalPreviewSize;
        private Android.Hardware.Camera.Size OptimalPictureSize;
        /// <summary>
        /// Side length in pixels of the square tap focus box, read from a dimension resource in
        /// Init.
        /// </summary>
        private int FocusAreaSize;
        /// <summary>
        /// Set while a capture is in flight so a second TakePicture is refused; cleared in
        /// OnPictureTaken or when TakePicture throws.
        /// </summary>
        private bool IsCameraBusy;
        /// <summary>
        /// Also carries cancels: a null PhotoFile means no photo was produced.
        /// </summary>
        public event EventHandler<PhotoFile> PhotoSaved;
        public CameraPreviewSurface(Context context)
            : base(context)
        {
            Init();
        }

        public CameraPreviewSurface(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        public CameraPreviewSurface(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init();
        }
        private void Init()
        {
            Holder.AddCallback(this);
            FocusAreaSize = Resources.GetDimensionPixelSize(Resource.Dimension.camera_focus_area_size);
            SetZOrderMediaOverlay(true);
            // The camera is opened during construction and stays held until stop releases it.
            Start();
        }
        public void Start()
        {
            try
            {
                // If Open throws, the error is reported and Camera stays null; the size lists also
                // stay null, so OnMeasure keeps the spec size.
                Camera = Android.Hardware.Camera.Open(CAMERA_ID);
                SupportedPreviewSizes = Camera.GetParameters().SupportedPreviewSizes;
                SupportedPictureSizes = Camera.GetParameters().SupportedPictureSizes;
            }
            catch (Exception ex)
            {
                CalbedexUtil.ReportError(ex);
            }
        }
        public void stop()
        {
            if (Camera != null)
            {
                Camera.Release();
                // Clearing the field lets Start reopen the camera and makes the null checks in
                // touch and flash handling skip their work.
                Camera = null;
            }
        }
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Camera != null)
            {
                try
                {
                    var param = Camera.GetParameters();
                    if (param.SupportedFocusModes.Contains("auto"))
                    {
                        param.FocusMode = "auto";
                    }

                    // Focus areas are set only on cameras that accept at least one; 1000 is the
                    // highest weight an area may carry.
                    if (param.MaxNumFocusAreas > 0)
                    {
                        var rect = CalculateTapArea(e.GetX(), e.GetY(), 1f);
                        List<Android.Hardware.Camera.Area> list = new List<Android.Hardware.Camera.Area>();
                        list.Add(new Android.Hardware.Camera.Area(rect, 1000));
                        param.FocusAreas = list;
                    }
                    // Any running focus is cancelled before the new parameters are applied;
                    // AutoFocus then calls back into OnAutoFocus when the sweep ends.
                    Camera.CancelAutoFocus();
                    Camera.SetParameters(param);
                    Camera.StartPreview();
                    Camera.AutoFocus(this);
                }
                catch (Exception) { /*All of these exceptions are due to the Camera being busy, which can safely be handled this way.*/ }
            }
            // Every touch is consumed, even with no camera, so touches never pass to views
            // beneath.
            return true;
        }

        public void ToggleFlash()
        {
            try
            {
                var param = Camera?.GetParameters();
                if (param?.SupportedFlashModes?.Contains("on") == true)
                {
                    // Any mode other than "off", such as "auto", becomes "off"; only an exact
                    // "off" turns the flash on.
                    param.FlashMode = param.FlashMode == "off" ? "on" : "off";
                    Camera.SetParameters(param);
                }
            }
            catch (Exception) { /*All of these exceptions are due to the Camera being busy, which can safely be handled this way.*/ }
        }

        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
            try
            {
                // Runs after each tap focus whether or not it succeeded, returning to continuous
                // focus and dropping the tap area so later frames refocus on their own.
                if (camera.GetParameters().FocusMode != "continuous-picture")
                {
                    var param = camera.GetParameters();
                    if (param.SupportedFocusModes.Contains("continuous-picture"))
                    {
                        param.FocusMode = "continuous-picture";
                    }
                    if (param.MaxNumFocusAreas > 0)
                    {
                        param.FocusAreas = null;
                    }
                    camera.SetParameters(param);
                    camera.StartPreview();
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Error starting camera preview: " + ex.Message);
            }
        }

        private Rect CalculateTapArea(float x, float y, float coefficient)
        {
            // Example with FocusAreaSize 200 on a 1080x1440 view: a tap at (50, 700) gives left
            // clamp(-50, 0, 880) = 0 and top clamp(600, 0, 1240) = 600, so the box is (0, 600,
            // 200, 800) and stays inside the view.
            int areaSize = (int)(FocusAreaSize * coefficient);
            int left = clamp((int)x - areaSize / 2, 0, Width - areaSize);
            int top = clamp((int)y - areaSize / 2, 0, Height - areaSize);
            var rectF = new RectF(left, top, left + areaSize, top + areaSize);

            Matrix matrix = new Matrix();
            matrix.PostRotate(GetCameraAngle());
            matrix.PostScale(Width / 2000f, Height / 2000f);
            matrix.PostTranslate(Width / 2f, Height / 2f);
            Matrix inverse = new Matrix();
            matrix.Invert(inverse);
            inverse.MapRect(rectF);

            return new Rect((int)Math.Round(rectF.Left), (int)Math.Round(rectF.Top), (int)Math.Round(rectF.Right), (int)Math.Round(rectF.Bottom));
        }

        /// <summary>
        /// Checks max before min, so when max is below min, as when the view is narrower than the
        /// box, the result is max.
        /// </summary>
        private int clamp(int x, int min, int max)
        {
            if (x > max)
            {
                return max;
            }
            if (x < min)
            {
                return min;
            }
            return x;
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
        }

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int w, int h)
        {
            Log.Error(TAG, "surfaceChanged => w=" + w + ", h=" + h);
            if (Holder.Surface == null) { return; }

            // The preview has to be stopped before sizes and display change; the camera may
            // already be stopped, so a failure here is ignored.
            try { Camera.StopPreview(); }
            catch (Exception) {  /*Ignore exception, the camera might have already been stopped.*/ }
            try
            {
                var parameters = Camera.GetParameters();

                if (parameters.SupportedFocusModes.Contains("continuous-picture"))
                {
                    parameters.FocusMode = "continuous-picture";
                }

                // Both sizes come from OnMeasure; if either is still null the exception is caught
                // below and the preview stays off.
                parameters.SetPreviewSize(OptimalPreviewSize.Width, OptimalPreviewSize.Height);
                parameters.SetPictureSize(OptimalPictureSize.Width, OptimalPictureSize.Height);

                var displayRotation = GetCameraAngle();

                Camera.SetDisplayOrientation(displayRotation);
                Camera.SetParameters(parameters);
                Camera.SetPreviewDisplay(Holder);
                Camera.StartPreview();
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Error starting camera preview: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns the screen rotation into degrees and subtracts it from the sensor mounting angle:
        /// sensor 90 with the device upright gives (90 - 0 + 360) % 360 = 90, and with Rotation270
        /// gives 180. Adding 360 keeps the result non-negative. Used for both the preview and the
        /// saved photo.
        /// </summary>
        int GetCameraAngle()
        {
            int angle = 0;
            switch (CommonUtils.GetDeviceOrientation())
            {
                case SurfaceOrientation.Rotation0:
                    angle = 0;
                    break;
                case SurfaceOrientation.Rotation90:
                    angle = 90;
                    break;
                case SurfaceOrientation.Rotation180:
                    angle = 180;
                    break;
                case SurfaceOrientation.Rotation270:
                    angle = 270;
                    break;
            }
            var cameraInfo = new Android.Hardware.Camera.CameraInfo();
            Android.Hardware.Camera.GetCameraInfo(CAMERA_ID, cameraInfo);
            angle = (cameraInfo.Orientation - angle + 360) % 360;
            return angle;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = ResolveSize(SuggestedMinimumWidth, widthMeasureSpec);
            int height = ResolveSize(SuggestedMinimumHeight, heightMeasureSpec);
            if (SupportedPreviewSizes != null)
            {
                OptimalPreviewSize = GetOptimalPreviewSize(width, height);
            }

            if (SupportedPictureSizes != null)
            {
                OptimalPictureSize = GetOptimalPictureSize(width, height);
            }

            if (OptimalPreviewSize == null)
            {
                SetMeasuredDimension(width, height);
                return;
            }
            // Camera sizes are given with the long side as width; a 1280x960 preview gives 1.333,
            // so a 1080x1920 portrait spec measures to 1080x1440 and a 1920x1080 landscape spec to
            // 1440x1080.
            var previewAspectRatio = (float)OptimalPreviewSize.Width / OptimalPreviewSize.Height;
            int newWidth;
            int newHeight;
            if (width < height)
            {
                newWidth = width;
                newHeight = (int)(previewAspectRatio * width);
            }
            else
            {
                newHeight = height;
                newWidth = (int)(previewAspectRatio * height);
            }
            SetMeasuredDimension(newWidth, newHeight);
        }

        private Android.Hardware.Camera.Size GetOptimalPreviewSize(int reqWidth, int reqHeight)
        {
            // Picks the supported size whose width-to-height ratio is closest to 1: among
            // 1920x1080 (1.78), 1280x960 (1.33) and 720x720 (1.0) it returns 720x720. The strict
            // comparison keeps the first of equally close sizes; an empty list gives null.
            float targetRatio = 1f;
            float ratio;
            float diff;
            float currentDiff = float.MaxValue;
            Android.Hardware.Camera.Size optimalSize = null;
            foreach (var sizePreview in SupportedPreviewSizes)
            {
                ratio = (float)sizePreview.Width / (float)sizePreview.Height;

                diff = Math.Abs(targetRatio - ratio);
                if (diff < currentDiff)
                {
                    currentDiff = diff;
                    optimalSize = sizePreview;
                }
            }
            return optimalSize;
        }

        private Android.Hardware.Camera.Size GetOptimalPictureSize(int reqWidth, int reqHeight)
        {
            var optiamlPreviewSize = GetOptimalPreviewSize(reqWidth, reqHeight);
            var previewSizeRatio = (float)optiamlPreviewSize.Height / optiamlPreviewSize.Width;

            // The pictures closest to the preview's ratio, the same ratio where there is one.
            var closestRatioDiff = SupportedPictureSizes.Select(x => Math.Abs((float)x.Height / x.Width - previewSizeRatio)).DefaultIfEmpty().Min();
            var rightRatioPictures = SupportedPictureSizes.Where(x => Math.Abs((float)x.Height / x.Width - previewSizeRatio) == closestRatioDiff).ToList();

            // Takes the narrowest matching picture at least QuadraticPhotoSideLength wide; if none
            // is that wide the widest match is used, and with no matches the result is null.
            var optimalPictureSize = rightRatioPictures.Where(x => x.Width >= PhotoFileConfiguration.QuadraticPhotoSideLength).OrderBy(x => x.Width).FirstOrDefault();
            if (optimalPictureSize == null)
            {
                optimalPictureSize = rightRatioPictures.OrderBy(x => x.Width).LastOrDefault();
            }

            return optimalPictureSize;
        }

        public void TakePicture(Action screenFlash)
        {
            // A second capture while one is in progress is reported as a cancel rather than
            // queued.
            if (IsCameraBusy)
            {
                InvokePhotoCancelled();
                return;
            }
            try
            {
                screenFlash?.Invoke();
                IsCameraBusy = true;
                // Only the JPEG callback is registered, so the result arrives in OnPictureTaken.
                Camera.TakePicture(null, null, this);
            }
            catch
            {
                IsCameraBusy = false;
                InvokePhotoCancelled();
            }
        }

        public void OnPictureTaken(byte[] data, Android.Hardware.Camera camera)
        {
            // Decoding, cropping and file creation run on the thread pool, so PhotoSaved may be
            // raised off the UI thread and after the busy flag is already cleared.
            Task.Run(() =>
            {
                try
                {
                    var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    var resultPhoto = GetSquaredBitmap(bitmap);
                    bitmap.Recycle();
                    var imgFile = PhotoUtils.CreatePhotoFile(resultPhoto, PhotoFile.ImageTypeFormat.Png);
                    // EXIF comes from the original JPEG bytes, so it describes the uncropped,
                    // unrotated capture rather than the PNG built above.
                    imgFile.ExifInfo = ExifReader.ReadJpeg(new MemoryStream(data)).ToKeyValuePairs();
                    InvokePhotoSaved(imgFile);
                }
                catch (Exception ex)
                {
                    InvokePhotoCancelled();
                    CalbedexUtil.ReportError(ex);
                }
            });
            // The preview restart and busy-flag reset happen at once, so the next capture can
            // begin while this one is still being processed.
            camera?.StartPreview();
            IsCameraBusy = false;
        }

        private Bitmap GetSquaredBitmap(Bitmap bitmap)
        {
            var angle = GetCameraAngle();
            Rect bounds = ComputeBounds(bitmap.Width, bitmap.Height);

            var shortSide = Math.Min(bitmap.Width, bitmap.Height);
            var squaredBitmap = Bitmap.CreateBitmap(shortSide, shortSide, Bitmap.Config.Argb8888);
            var squaredCamvas = new Canvas(squaredBitmap);
            var savedState = squaredCamvas.Save();
            // Rotating the canvas about its centre by the preview angle makes the photo match the
            // screen; because the target is square, a 90 or 270 degree turn still fills it
            // exactly.
            squaredCamvas.Rotate(angle, squaredCamvas.Width / 2f, squaredCamvas.Height / 2f);
            squaredCamvas.DrawBitmap(bitmap, bounds, new Rect(0, 0, shortSide, shortSide), null);
            squaredCamvas.RestoreToCount(savedState);

            return squaredBitmap;
        }

        private Rect ComputeBounds(int w, int h)
        {
            // Centre crop of the long side: a 4000x3000 image gives offset 500 and source rect
            // (500, 0, 3500, 3000), a 3000x3000 square.
            var shortSide = Math.Abs(w - h) / 2;
            var rect = new Rect(shortSide, 0, w - shortSide, h);
            return rect;
        }

        private void InvokePhotoSaved(PhotoFile photo)
        {
            PhotoSaved?.Invoke(this, photo);
        }

        private void InvokePhotoCancelled()
        {
            // Listeners must check for null, since cancels arrive through PhotoSaved.
            InvokePhotoSaved(null);
        }
    }
}
