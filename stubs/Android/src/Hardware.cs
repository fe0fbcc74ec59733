// Stand-in for Android.Hardware.Camera: a back camera that keeps its parameters and, when a picture is taken, hands over the JPEG file that the device has set as what the camera sees.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.Hardware
{
	/// <summary>
	/// A back camera that only opens for id 0 and whose picture is the bytes of the file in
	/// PictureFile, handed to the jpeg callback through a posted Handler; any call but Release
	/// after Release throws.
	/// </summary>
	public class Camera : Java.Lang.Object
	{
		/// <summary>The image file that the camera sees, set by the device; null: the camera sees nothing.</summary>
		public static string PictureFile { get; set; }

		Parameters parameters = new Parameters();
		bool released;

		Camera() { }

		public static Camera Open(int cameraId)
		{
			if (cameraId != 0)
				throw new Java.Lang.RuntimeException("Fail to connect to camera service");
			return new Camera();
		}

		public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo) => cameraInfo.Orientation = 0;

		public Parameters GetParameters()
		{
			CheckReleased();
			return parameters.Copy();
		}

		public void SetParameters(Parameters @params)
		{
			CheckReleased();
			// Any values are kept here, while Android's setParameters throws a RuntimeException
			// when a parameter is not supported.
			parameters = @params.Copy();
		}

		public void SetPreviewDisplay(ISurfaceHolder holder) => CheckReleased();
		public void SetDisplayOrientation(int degrees) => CheckReleased();
		public void StartPreview() => CheckReleased();
		public void StopPreview() => CheckReleased();
		public void CancelAutoFocus() => CheckReleased();

		public void AutoFocus(IAutoFocusCallback cb)
		{
			CheckReleased();
			new Handler().Post(() => cb?.OnAutoFocus(true, this));
		}

		public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
		{
			CheckReleased();
			var file = PictureFile;
			if (file == null || !File.Exists(file))
				throw new Java.Lang.RuntimeException("takePicture failed");
			var data = File.ReadAllBytes(file);
			// Only the jpeg callback is ever called here; Android also calls the shutter and raw
			// callbacks when they are given.
			new Handler().Post(() => jpeg?.OnPictureTaken(data, this));
		}

		public void Release() => released = true;

		void CheckReleased()
		{
			if (released)
				throw new Java.Lang.RuntimeException("Camera is being used after Camera.release() was called");
		}

		public class Parameters : Java.Lang.Object
		{
			internal Parameters() { }

			public string FlashMode { get; set; } = "off";
			public string FocusMode { get; set; } = "auto";
			public IList<Area> FocusAreas { get; set; }
			public int MaxNumFocusAreas => 1;
			public IList<string> SupportedFocusModes { get; } = new List<string> { "auto", "continuous-picture" };
			public IList<string> SupportedFlashModes { get; } = new List<string> { "off", "on", "auto" };
			public IList<Size> SupportedPictureSizes { get; } = new List<Size> { new Size(4000, 3000), new Size(1920, 1080), new Size(1280, 960) };
			public IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size(1920, 1080), new Size(1280, 960), new Size(720, 720) };
			public Size PictureSize { get; private set; }
			public Size PreviewSize { get; private set; }

			public void SetPictureSize(int width, int height) => PictureSize = new Size(width, height);
			public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);

			internal Parameters Copy()
			{
				var copy = (Parameters)MemberwiseClone();
				copy.FocusAreas = FocusAreas?.ToList();
				return copy;
			}
		}

		public class Size : Java.Lang.Object
		{
			public Size(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; }
			public int Height { get; }
		}

		public class Area : Java.Lang.Object
		{
			public Area(Rect rect, int weight)
			{
				Rect = rect;
				Weight = weight;
			}

			public Rect Rect { get; }
			public int Weight { get; }
		}

		public class CameraInfo : Java.Lang.Object
		{
			public int Orientation { get; set; }
		}

		public interface IShutterCallback : Android.Runtime.IJavaObject
		{
			void OnShutter();
		}

		public interface IPictureCallback : Android.Runtime.IJavaObject
		{
			void OnPictureTaken(byte[] data, Camera camera);
		}

		public interface IAutoFocusCallback : Android.Runtime.IJavaObject
		{
			void OnAutoFocus(bool success, Camera camera);
		}
	}
}
