/*
 * Bundles an object's name, description and master-data text with its service-level items, history
 * items and notices.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class ObjectHistoryAndData
	{
		public string ObjectName { get; set; }
		public string ObjectDescription { get; set; }
		public string MasterData { get; set; }
		public List<ServiceLevelItemMobile> ServiceLevelItems { get; set; }
		public List<HistoryItem> HistoryItems { get; set; }
		public List<NoticeMobile> Notices { get; set; }
	}
}
