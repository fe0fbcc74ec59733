// Replacement server for the app's backend: the data it holds, as read from seed.xml by the Serializer.
using System;
using System.Collections.Generic;
using FM.Service;

namespace HelpDesk.Server
{
	public class Seed
	{
		public List<Customer> Customers = new List<Customer>();
	}

	/// <summary>One account of the account service, with its help-desk regions and everything its MobilePM service holds.</summary>
	public class Customer
	{
		public string Name;
		/// <summary>The service lies at BaseUrl/Preventivemaintenance/… rather than BaseUrl/service/Preventivemaintenance/….</summary>
		public bool ContainsService;
		public List<Region> Regions = new List<Region>();
		public List<TopicMobile> Topics = new List<TopicMobile>();
		public List<BuildingInfo> Buildings = new List<BuildingInfo>();
		public List<RoomMobile> Rooms = new List<RoomMobile>();
		public List<Asset> Assets = new List<Asset>();
		public List<LotMobile> Lots = new List<LotMobile>();
		public List<LayerFieldMobile> LayerFields = new List<LayerFieldMobile>();
		public List<ObjectDetails> Details = new List<ObjectDetails>();
		public List<StoredTicket> Tickets = new List<StoredTicket>();
	}

	/// <summary>A help desk of a customer, found by the id typed after the customer name ("" for the one without).</summary>
	public class Region
	{
		public int MasterID;
		public string HelpDeskId = "";
		public CustomerData CustomerData = new CustomerData();
	}

	/// <summary>A building part with a QR code; AvailableTopicMasterIds is worked out when the seed is read.</summary>
	public class Asset
	{
		public int MasterID;
		public int RoomMasterID;
		public int ClassificationMasterID;
		public string ClassificationName;
		public string AssetLabel;
		public List<int> AvailableTopicMasterIds = new List<int>();
	}

	/// <summary>Master data, service-level items and notices of a building, room or asset.</summary>
	public class ObjectDetails
	{
		public CyvaNixObjectTypeEnum ObjectType;
		public int MasterID;
		public string MasterData = "";
		public List<ServiceLevelItemMobile> ServiceLevelItems = new List<ServiceLevelItemMobile>();
		public List<NoticeMobile> Notices = new List<NoticeMobile>();
	}

	public class StoredTicket
	{
		public DateTime Created;
		public TicketMobile Ticket;
	}
}
