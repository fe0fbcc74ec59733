/*
 * Holds one help-desk request: the reporter's e-mail, phone, name and region, the object, topic
 * and optional lot it concerns, an optional latitude and longitude, a complaint flag, the request
 * and placement texts, photos and layer values. The object type travels as a plain int, and the
 * nullable fields can be left without a value.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class HelpDeskServiceRequest
	{
		public string GUID { get; set; }
		public string UserEmail { get; set; }
		public string UserPhoneNo { get; set; }
		public string UserName { get; set; }
		public int RegionMasterId { get; set; }
		public int ObjectMasterID { get; set; }
		public int CyvaNixObjectType { get; set; }
		public int TopicMasterID { get; set; }
		public int? LotMasterID { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public bool IsComplaint { get; set; }
		public string RequestDescription { get; set; }
		public string PlacementDescription { get; set; }
		public List<MobilePhoto> Photos { get; set; }
		public List<LayerFieldInstanceMobile> LayerData { get; set; }
	}
}
