// Stand-in for the ZXing.Net.Mobile.Forms package: a page holding a scanner view with an overlay above it; scans while shown.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
	public class ZXingScannerPage : ContentPage
	{
		private readonly ZXingScannerView scanner = new ZXingScannerView();

		/// <summary>
		/// The options are ignored in this stub, whereas the ZXing.Net.Mobile page passes them to
		/// its scanner view.
		/// </summary>
		public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
		{
			Overlay = customOverlay;
			scanner.OnScanResult += result => OnScanResult?.Invoke(result);
			var grid = new Grid();
			grid.Children.Add(scanner);
			if (customOverlay != null)
				grid.Children.Add(customOverlay);
			Content = grid;
		}

		public event ScanResultDelegate OnScanResult;

		public View Overlay { get; }

		public bool IsScanning
		{
			get => scanner.IsScanning;
			set => scanner.IsScanning = value;
		}

		public bool IsAnalyzing
		{
			get => scanner.IsAnalyzing;
			set => scanner.IsAnalyzing = value;
		}

		public void AutoFocus()
		{
			scanner.AutoFocus();
		}

		public void ToggleTorch()
		{
			scanner.IsTorchOn = !scanner.IsTorchOn;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			IsScanning = true;
		}

		protected override void OnDisappearing()
		{
			IsScanning = false;
			base.OnDisappearing();
		}
	}
}
