/*
 * View that exposes the flash and shutter commands as events and re-raises photo-saved
 * notifications with itself as sender.
 */
using System;
using Xamarin.Forms;
using Common.Models;

namespace Common.Controls
{
	public class CameraPreview : View
	{
		public event EventHandler FlashOnOffHandler;
		public event EventHandler TakePhotoHandler;
		public event EventHandler<PhotoFile> PhotoSaved;

        public bool IsFlashOn = false;

		public void FlashOnOff()
		{
			var handler = FlashOnOffHandler;
			if (handler != null)
			{
				handler(this, null);
			    // IsFlashOn toggles only when a flash handler is attached; without one the call
			    // changes nothing.
			    IsFlashOn = !IsFlashOn;
			}
		}

		public void TakePhoto()
		{
			var handler = TakePhotoHandler;
			if (handler != null)
				handler(this, null);
		}

		public void OnPhotoSaved(object sender, PhotoFile e)
		{
			var handler = PhotoSaved;
			if (handler != null)
				handler(this, e);
		}
	}
}
