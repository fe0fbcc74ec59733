/*
 * Holds a name, a description and a video URL as plain strings.
 */
namespace FM.Service
{
	public class ServiceLevelItemMobile
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string VideoURL { get; set; }
	}
}
