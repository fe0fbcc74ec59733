/*
 * A named user with an email, its own MasterID and a SectionID.
 */
namespace FM.Service
{
	public class SectionUser
	{
		public int MasterID { get; set; }
		public int SectionID { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
	}
}
