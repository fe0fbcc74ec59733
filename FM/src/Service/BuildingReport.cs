/*
 * Pairs a building's BuildingInfo with its ViewReport.
 */
namespace FM.Service
{
	public class BuildingReport
	{
		public BuildingInfo Building { get; set; }
		public ViewReport Report { get; set; }
	}
}
