/*
 * Carries one ticket as plain settable properties with no logic: its id and GUID, action and
 * status enums, the related object and topic, texts, the reporter's contact data, the assigned
 * user or section, a deadline in days, and lists of photos, layer data and contact persons.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class TicketMobile
	{
		public int MasterID { get; set; }
		public string GUID { get; set; }
		public WorkOrderActionEnum Action { get; set; }
		public HelpDeskStatusEnum HDStatus { get; set; }
		public int ObjectMasterID { get; set; }
		public int CyvaNixObjectType { get; set; }
		public int TopicMasterID { get; set; }
		public string TopicName { get; set; }
		public string Description { get; set; }
		public string PlacementDescription { get; set; }
		public bool IsComplaint { get; set; }
		public int RelatedBuildingMasterID { get; set; }
		public int RelatedRoomMasterID { get; set; }
		public int RelatedBuildingPartMasterID { get; set; }
		/// <summary>
		/// Lot and position are nullable, unlike the building, room and building-part ids, which
		/// are plain ints and read 0 when not set.
		/// </summary>
		public int? LotMasterID { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public string UserEmail { get; set; }
		public string UserPhoneNo { get; set; }
		public string UserName { get; set; }
		public int RegionMasterID { get; set; }
		public int AssignedUserMasterID { get; set; }
		public int AssignedSectionMasterID { get; set; }
		public int DeadlineDaysAfter { get; set; }
		/// <summary>
		/// None of the lists is created here, so each is null until assigned.
		/// </summary>
		public List<MobilePhoto> Photos { get; set; }
		public List<LayerFieldInstanceMobile> LayerData { get; set; }
		public List<MobileContactPerson> ContactPersons { get; set; }
	}
}
