// Stand-in for the ZXing.Net.Mobile package: the scanning options a scanner page is made with.
namespace ZXing.Mobile
{
	public class MobileBarcodeScanningOptions
	{
	}
}
