/*
 * Describes an object by QR code version, object type as a plain int, master and building IDs,
 * topic IDs, classification, asset label and room category and name. HelpdeskObjectInfo has the
 * same fields, apart from the QR code version, but with an enum object type.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class ObjectInfo
	{
		public int QRCodeVersion { get; set; }
		public int CyvaNixObjectType { get; set; }
		public int MasterID { get; set; }
		public int BuildingMasterId { get; set; }
		public List<int> AvailableTopicMasterIds { get; set; }
		public int ClassificationMasterID { get; set; }
		public string ClassificationName { get; set; }
		public string AssetLabel { get; set; }
		public string RoomCategory { get; set; }
		public string RoomName { get; set; }
	}
}
