/*
 * QrScanResult has no fields or properties.
 */
namespace FM.Service
{
	public class QrScanResult
	{
	}
}
