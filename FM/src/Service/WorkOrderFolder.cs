/*
 * A named folder with header and badge flags and a count.
 */
namespace FM.Service
{
	public class WorkOrderFolder
	{
		public string Name { get; set; }
		public bool IsHeader { get; set; }
		public bool ShowOnBadge { get; set; }
		public int CountNumber { get; set; }
	}
}
