/*
 * One segment of a SegmentedControl: the ID reported when it is selected, and its text or icon.
 */
namespace Common.Controls
{
	public class SegmentedControlOption
	{
		public string ID { get; }
		public string Text { get; set; }
		public string Icon { get; set; }

		public SegmentedControlOption(string id)
		{
			ID = id;
		}
	}
}
