/*
 * A latitude and longitude pair as doubles, with no logic.
 */
namespace FM.Service.Topologies
{
	public class Coordinate
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}
