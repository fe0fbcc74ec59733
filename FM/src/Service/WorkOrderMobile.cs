/*
 * Holds one work order as plain settable properties with no logic: texts, action, status and type
 * enums, duration, end date and registered minutes, assignment, related-object ids, a position,
 * and lists of related help-desk ids, contacts, help-desk infos and layer data.
 */
using System;
using System.Collections.Generic;

namespace FM.Service
{
	public class WorkOrderMobile
	{
		public string GUID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public WorkOrderActionEnum Action { get; set; }
		public WorkOrderActionEnum StartHelpDeskAction { get; set; }
		public WorkOrderStatusEnum Status { get; set; }
		public WorkOrderTypeEnum Type { get; set; }
		public int Duration { get; set; }
		/// <summary>
		/// An unset DateTime reads as DateTime.MinValue, not as null.
		/// </summary>
		public DateTime EndDate { get; set; }
		public int MinutesRegistered { get; set; }
		public bool IsEditable { get; set; }
		public int AssignedSectionMasterID { get; set; }
		public int AssignedUserMasterID { get; set; }
		public int RelatedBuildingMasterID { get; set; }
		public int RelatedRoomMasterID { get; set; }
		public int RelatedBuildingPartMasterID { get; set; }
		/// <summary>
		/// Unlike in TicketMobile, the lot id and the position here are not nullable, so an unset
		/// value reads as 0.
		/// </summary>
		public int RelatedLotMasterID { get; set; }
		public List<int> RelatedHelpDeskMasterIDs { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public List<MobileContactPerson> ContactPersons { get; set; }
		public List<HelpdeskObjectInfo> HelpdeskInfos { get; set; }
		public List<LayerFieldInstanceMobile> WorkOrderLayerData { get; set; }
	}
}
