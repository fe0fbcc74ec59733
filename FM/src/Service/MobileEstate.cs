/*
 * Identifies an estate by its master ID alone.
 */
namespace FM.Service
{
	public class MobileEstate
	{
		public int MasterID { get; set; }
	}
}
