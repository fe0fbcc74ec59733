// Stand-in for the ZXing.Net.Mobile.Forms package: the camera scanner view; the device hands it a picture file, which ZXing.Net decodes.
using System.IO;
using StbImageSharp;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
	public delegate void ScanResultDelegate(Result result);

	public class ZXingScannerView : View
	{
		public event ScanResultDelegate OnScanResult;

		public bool IsScanning { get; set; }
		public bool IsAnalyzing { get; set; } = true;
		public bool IsTorchOn { get; set; }

		public void AutoFocus()
		{
		}

		// What the device calls when its camera sees the picture in the file (PNG or JPEG): raises
		// OnScanResult when a code is found while scanning and analyzing; false when none is found.
		public bool ScanImage(string path)
		{
			if (!IsScanning || !IsAnalyzing)
				return false;
			ImageResult image;
			using (var stream = File.OpenRead(path))
				image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
			var reader = new BarcodeReaderGeneric { AutoRotate = true };
			reader.Options.TryHarder = true;
			var result = reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
			if (result == null)
				return false;
			OnScanResult?.Invoke(result);
			return true;
		}
	}
}
