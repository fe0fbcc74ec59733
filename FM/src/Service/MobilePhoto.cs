/*
 * A photo, carried as raw bytes in Data.
 */
namespace FM.Service
{
	public class MobilePhoto
	{
		public byte[] Data { get; set; }
	}
}
