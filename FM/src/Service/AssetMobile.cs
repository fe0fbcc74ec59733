/*
 * Describes an asset by master ID, GUID, classification ID and the values of its layer fields.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class AssetMobile
	{
		public int MasterID { get; set; }
		public string GUID { get; set; }
		public int ClassificationMasterID { get; set; }
		public List<LayerFieldInstanceMobile> LayerData { get; set; }
	}
}
