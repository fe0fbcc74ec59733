/*
 * One history entry: a ready-made date text, a topic and a description.
 */
namespace FM.Service
{
	public class HistoryItem
	{
		public string DateText { get; set; }
		public string Topic { get; set; }
		public string Description { get; set; }
	}
}
