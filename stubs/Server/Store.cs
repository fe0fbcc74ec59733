// Replacement server for the app's backend: the commands of the account and MobilePM services on the in-memory data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Calbedex.Shared.Xml;
using FM.Service;

namespace HelpDesk.Server
{
	/// <summary>A failed command: Result is the code the client sees, the message its text.</summary>
	public class CommandException : Exception
	{
		public readonly string Result;

		public CommandException(string result, string message) : base(message)
		{
			Result = result;
		}

		public static CommandException InvalidUserInput(string message) => new CommandException("InvalidUserInput", message);
	}

	/// <summary>
	/// The customers read from the seed file and the tickets sent since; client errors go to the console.
	/// Each command reads its arguments from the Command element and returns the Value of the response.
	/// </summary>
	public class Store
	{
		const int RoomPageSize = 50;

		readonly Serializer serializer = new Serializer();
		readonly List<Customer> customers;
		readonly object gate = new object();
		int lastTicketId;

		public Store(Seed seed)
		{
			customers = seed.Customers;
			foreach (var c in customers)
			{
				FillLists(c);
				foreach (var b in c.Buildings)
				{
					b.AvailableTopicMasterIds = BuildingTopics(c, b.MasterID).Select(t => t.MasterId).ToList();
					b.ContainsRooms = c.Rooms.Any(r => r.BuildingMasterId == b.MasterID);
				}
				foreach (var r in c.Rooms)
					r.HelpdeskInfo = new HelpdeskObjectInfo
					{
						ObjectType = CyvaNixObjectTypeEnum.Room,
						MasterID = r.MasterID,
						BuildingMasterId = r.BuildingMasterId,
						RoomCategory = r.CategoryText,
						RoomName = r.RoomName,
						AvailableTopicMasterIds = BuildingTopics(c, r.BuildingMasterId)
							.Where(t => t.HasRoomRelation && (t.RelateToAllRoomTypes || t.RoomTypes.Contains(r.CategoryText)))
							.Select(t => t.MasterId).ToList(),
					};
				foreach (var a in c.Assets)
					a.AvailableTopicMasterIds = BuildingTopics(c, RoomOf(c, a).BuildingMasterId)
						.Where(t => t.HasAssetRelation && (t.RelateToAllClassifications || t.ClassificationMasterIds.Contains(a.ClassificationMasterID) || t.ClassificationNames.Contains(a.ClassificationName)))
						.Select(t => t.MasterId).ToList();
				foreach (var stored in c.Tickets)
					Fill(c, stored.Ticket, Locate(c, stored.Ticket.CyvaNixObjectType, stored.Ticket.ObjectMasterID));
				lastTicketId = Math.Max(lastTicketId, c.Tickets.Select(t => t.Ticket.MasterID).DefaultIfEmpty().Max());
			}
		}

		public static Store Load(string seedFile) => new Store(new Serializer().Deserialize<Seed>(XElement.Load(seedFile)));

		/// <summary>The tickets stored for the customer, oldest first.</summary>
		public List<StoredTicket> Tickets(string customer)
		{
			lock (gate)
				return Customer(customer).Tickets.ToList();
		}

		public object RunAccountCommand(string name, XElement command, string serverUrl)
		{
			if (name != "GetAccountInformation")
				throw new CommandException("UnknownCommand", $"Unknown command '{name}'");
			var accountName = Arg<string>(command, "accountName")?.Trim();
			var c = customers.FirstOrDefault(x => string.Equals(x.Name, accountName, StringComparison.OrdinalIgnoreCase))
				?? throw CommandException.InvalidUserInput($"'{accountName}' is not a known account");
			return new Account
			{
				Name = c.Name,
				BaseUrl = serverUrl + "/" + c.Name,
				Settings = new List<KVPair> { new KVPair { Key = "ContainsService", Value = c.ContainsService ? "true" : "false" } },
			};
		}

		public object RunServiceCommand(string customer, string name, XElement command)
		{
			var c = Customer(customer);
			switch (name)
			{
				case "GetRegionIdFromHelpDeskId":
					var helpDeskId = Arg<string>(command, "helpDeskId")?.Trim() ?? "";
					return (c.Regions.FirstOrDefault(r => string.Equals(r.HelpDeskId, helpDeskId, StringComparison.OrdinalIgnoreCase))
						?? throw CommandException.InvalidUserInput($"'{helpDeskId}' is not a valid helpdesk id")).MasterID;
				case "GetCustomerData3":
					return Region(c, Arg<int>(command, "regionMasterId")).CustomerData;
				case "GetTopics":
					return c.Topics;
				case "GetBuildingsForHelpDesk":
					var regionId = Arg<int>(command, "regionId");
					return c.Buildings.Where(b => b.ShowInHelpDesk && b.RelatedRegionIDs.Contains(regionId)).ToList();
				case "GetLots":
					return c.Lots;
				case "GetHelpDeskLayerConfiguration":
					return HelpDeskLayerFields(c);
				case "GetRoomResponseForPlacementHelpDesk":
					return Rooms(c, Arg<int>(command, "buildingMasterId"), Arg<int>(command, "floorMasterId"), Arg<int>(command, "pageNumber"));
				case "GetObjectInfo":
					return ObjectInfo(c, Arg<int>(command, "objectType"), Arg<int>(command, "masterId"));
				case "GetObjectHistoryAndData":
					return ObjectHistoryAndData(c, Arg<int>(command, "cyvaNixObjectType"), Arg<int>(command, "objectMasterID"));
				case "SubmitTicketMobile":
					return Submit(c, Arg<TicketMobile>(command, "request"));
				case "SubmitServiceRequest":
					return Submit(c, ToTicket(Arg<HelpDeskServiceRequest>(command, "request")));
				case "LogClientError":
					Console.WriteLine($"{DateTime.Now:u} client error at {c.Name}: {Arg<string>(command, "error")}");
					return true;
				default:
					throw new CommandException("UnknownCommand", $"Unknown command '{name}'");
			}
		}

		T Arg<T>(XElement command, string name) => (T)serializer.GetValue(typeof(T), name, Serializer.GetDBNull(), command, "Command");

		Customer Customer(string name) =>
			customers.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))
			?? throw CommandException.InvalidUserInput($"'{name}' is not a known customer");

		static Region Region(Customer c, int regionMasterId) =>
			c.Regions.FirstOrDefault(r => r.MasterID == regionMasterId)
			?? throw CommandException.InvalidUserInput($"Region {regionMasterId} is unknown");

		static List<LayerFieldMobile> HelpDeskLayerFields(Customer c) => c.LayerFields.Where(f => f.ObjectType == CyvaNixObjectTypeEnum.OAM_HelpDeskEntry).ToList();

		static IEnumerable<TopicMobile> BuildingTopics(Customer c, int buildingMasterId) =>
			c.Topics.Where(t => t.ValidForAllBuildings || t.ValidForBuildingIds.Contains(buildingMasterId));

		static RoomMobile RoomOf(Customer c, Asset a) => c.Rooms.First(r => r.MasterID == a.RoomMasterID);

		static RoomsResponse Rooms(Customer c, int buildingMasterId, int floorMasterId, int pageNumber)
		{
			var rooms = c.Rooms.Where(r => r.BuildingMasterId == buildingMasterId && (floorMasterId <= 0 || r.FloorMasterId == floorMasterId))
				.OrderBy(r => r.Name).ToList();
			if (pageNumber < 0)
				return new RoomsResponse { Rooms = rooms, IsLastPage = true };
			return new RoomsResponse
			{
				Rooms = rooms.Skip(pageNumber * RoomPageSize).Take(RoomPageSize).ToList(),
				IsLastPage = (pageNumber + 1) * RoomPageSize >= rooms.Count,
			};
		}

		/// <summary>Where a ticket or a look-up points: a building, a room or an asset in a building, or a lot.</summary>
		class Place
		{
			public BuildingInfo Building;
			public RoomMobile Room;
			public Asset Asset;
			public LotMobile Lot;
		}

		/// <summary>The place of the object, or null when there is no such object.</summary>
		static Place Locate(Customer c, int objectType, int masterId)
		{
			var place = new Place();
			switch ((CyvaNixObjectTypeEnum)objectType)
			{
				case CyvaNixObjectTypeEnum.Building:
					place.Building = c.Buildings.FirstOrDefault(b => b.MasterID == masterId);
					return place.Building == null ? null : place;
				case CyvaNixObjectTypeEnum.Room:
					place.Room = c.Rooms.FirstOrDefault(r => r.MasterID == masterId);
					break;
				case CyvaNixObjectTypeEnum.BP_BuildingPart:
					place.Asset = c.Assets.FirstOrDefault(a => a.MasterID == masterId);
					place.Room = place.Asset == null ? null : RoomOf(c, place.Asset);
					break;
				case CyvaNixObjectTypeEnum.Lot:
				case CyvaNixObjectTypeEnum.OutsideLot:
					place.Lot = c.Lots.FirstOrDefault(l => l.MasterID == masterId);
					return place.Lot == null ? null : place;
				default:
					return null;
			}
			if (place.Room == null)
				return null;
			place.Building = c.Buildings.First(b => b.MasterID == place.Room.BuildingMasterId);
			return place;
		}

		static Place LocateOrFail(Customer c, int objectType, int masterId) =>
			Locate(c, objectType, masterId) ?? throw CommandException.InvalidUserInput($"Object {masterId} of type {objectType} is unknown");

		static ObjectInfo ObjectInfo(Customer c, int objectType, int masterId)
		{
			var place = LocateOrFail(c, objectType, masterId);
			if (place.Building == null)
				throw CommandException.InvalidUserInput($"Object {masterId} of type {objectType} has no QR code");
			return new ObjectInfo
			{
				QRCodeVersion = 2,
				CyvaNixObjectType = objectType,
				MasterID = masterId,
				BuildingMasterId = place.Building.MasterID,
				AvailableTopicMasterIds = place.Asset?.AvailableTopicMasterIds ?? place.Room?.HelpdeskInfo.AvailableTopicMasterIds ?? place.Building.AvailableTopicMasterIds,
				ClassificationMasterID = place.Asset?.ClassificationMasterID ?? 0,
				ClassificationName = place.Asset?.ClassificationName,
				AssetLabel = place.Asset?.AssetLabel,
				RoomCategory = place.Asset == null ? place.Room?.CategoryText : null,
				RoomName = place.Asset == null ? place.Room?.RoomName : null,
			};
		}

		ObjectHistoryAndData ObjectHistoryAndData(Customer c, int objectType, int masterId)
		{
			var place = LocateOrFail(c, objectType, masterId);
			var details = c.Details.Where(d => (int)d.ObjectType == objectType && d.MasterID == masterId
				|| place.Building != null && d.ObjectType == CyvaNixObjectTypeEnum.Building && d.MasterID == place.Building.MasterID).ToList();
			List<HistoryItem> history;
			lock (gate)
				history = c.Tickets.Where(t => Concerns(t.Ticket, objectType, masterId)).OrderByDescending(t => t.Created).Take(5)
					.Select(t => new HistoryItem { DateText = t.Created.ToString("dd-MM-yy HH:mm"), Topic = t.Ticket.TopicName, Description = t.Ticket.Description })
					.ToList();
			return new ObjectHistoryAndData
			{
				ObjectName = place.Asset != null ? $"{place.Asset.ClassificationName}, {place.Asset.AssetLabel}"
					: place.Room?.Name ?? place.Building?.Name ?? place.Lot.Name,
				ObjectDescription = place.Room != null ? $"{place.Room.FloorText}, {place.Building.Name}, {place.Building.Address}"
					: place.Building?.Address ?? place.Lot.LocationName,
				MasterData = details.FirstOrDefault(d => (int)d.ObjectType == objectType)?.MasterData ?? "",
				ServiceLevelItems = details.SelectMany(d => d.ServiceLevelItems).ToList(),
				Notices = details.SelectMany(d => d.Notices).OrderByDescending(n => n.Timestamp).ToList(),
				HistoryItems = history,
			};
		}

		/// <summary>Whether the ticket was reported on the object or on a place within it.</summary>
		static bool Concerns(TicketMobile t, int objectType, int masterId)
		{
			switch ((CyvaNixObjectTypeEnum)objectType)
			{
				case CyvaNixObjectTypeEnum.Building: return t.RelatedBuildingMasterID == masterId;
				case CyvaNixObjectTypeEnum.Room: return t.RelatedRoomMasterID == masterId;
				case CyvaNixObjectTypeEnum.BP_BuildingPart: return t.RelatedBuildingPartMasterID == masterId;
				default: return t.LotMasterID == masterId;
			}
		}

		/// <summary>
		/// Checks the ticket and stores it with its photos; a ticket whose GUID is stored already is
		/// a resend and is not stored again.
		/// </summary>
		bool Submit(Customer c, TicketMobile t)
		{
			if (string.IsNullOrWhiteSpace(t.GUID))
				throw CommandException.InvalidUserInput("The ticket has no GUID");
			lock (gate)
				if (c.Tickets.Any(x => x.Ticket.GUID == t.GUID))
					return true;

			var region = c.Regions.FirstOrDefault(r => r.MasterID == t.RegionMasterID);
			if (region == null || !region.CustomerData.HasHelpdesk)
				throw CommandException.InvalidUserInput("The ticket's help desk is unknown");
			if (string.IsNullOrWhiteSpace(t.UserEmail))
				throw CommandException.InvalidUserInput("An e-mail address is required.");
			if (region.CustomerData.RequireName && string.IsNullOrWhiteSpace(t.UserName))
				throw CommandException.InvalidUserInput("Name is required.");
			if (region.CustomerData.RequirePhoneNumber && string.IsNullOrWhiteSpace(t.UserPhoneNo))
				throw CommandException.InvalidUserInput("Phone number is required.");
			var topic = c.Topics.FirstOrDefault(x => x.MasterId == t.TopicMasterID)
				?? throw CommandException.InvalidUserInput("The topic is unknown.");
			if (string.IsNullOrWhiteSpace(t.Description))
				throw CommandException.InvalidUserInput("A description is required.");

			var place = Locate(c, t.CyvaNixObjectType, t.ObjectMasterID);
			if (place == null && (t.ObjectMasterID != 0 || t.Latitude == null || t.Longitude == null))
				throw CommandException.InvalidUserInput("The place of the ticket is unknown.");
			if (place?.Room == null && t.RelatedRoomMasterID > 0 && !c.Rooms.Any(r => r.MasterID == t.RelatedRoomMasterID && r.BuildingMasterId == place?.Building?.MasterID))
				throw CommandException.InvalidUserInput("The room is not in the building.");
			if (topic.RoomRequired && place?.Room == null && t.RelatedRoomMasterID <= 0 && place?.Building?.ContainsRooms == true)
				throw CommandException.InvalidUserInput("A room is required for this topic.");
			foreach (var field in HelpDeskLayerFields(c).Where(f => f.IsObligatory))
				if (t.LayerData?.Any(d => d.LayerFieldMasterID == field.MasterID && (!string.IsNullOrWhiteSpace(d.Value) || d.LayerFieldValueMasterID > 0)) != true)
					throw CommandException.InvalidUserInput($"'{field.Name}' is required.");
			if (t.Photos?.Any(p => p.Data == null || p.Data.Length == 0) == true)
				throw CommandException.InvalidUserInput("A photo is empty.");

			t.TopicName = topic.Name;
			t.HDStatus = HelpDeskStatusEnum.New;
			Fill(c, t, place);
			lock (gate)
			{
				if (c.Tickets.Any(x => x.Ticket.GUID == t.GUID))
					return true;
				t.MasterID = ++lastTicketId;
				c.Tickets.Add(new StoredTicket { Created = DateTime.Now, Ticket = t });
			}
			return true;
		}

		/// <summary>Relates the ticket to its place and to the building, room and lot the place lies in.</summary>
		static void Fill(Customer c, TicketMobile t, Place place)
		{
			t.TopicName = t.TopicName ?? c.Topics.FirstOrDefault(x => x.MasterId == t.TopicMasterID)?.Name;
			if (place == null)
				return;
			if (place.Building != null)
				t.RelatedBuildingMasterID = place.Building.MasterID;
			if (place.Room != null)
				t.RelatedRoomMasterID = place.Room.MasterID;
			if (place.Asset != null)
				t.RelatedBuildingPartMasterID = place.Asset.MasterID;
			if (place.Lot != null)
				t.LotMasterID = place.Lot.MasterID;
		}

		static TicketMobile ToTicket(HelpDeskServiceRequest r) => new TicketMobile
		{
			GUID = r.GUID,
			UserEmail = r.UserEmail,
			UserPhoneNo = r.UserPhoneNo,
			UserName = r.UserName,
			RegionMasterID = r.RegionMasterId,
			ObjectMasterID = r.ObjectMasterID,
			CyvaNixObjectType = r.CyvaNixObjectType,
			TopicMasterID = r.TopicMasterID,
			LotMasterID = r.LotMasterID,
			Latitude = r.Latitude,
			Longitude = r.Longitude,
			IsComplaint = r.IsComplaint,
			Description = r.RequestDescription,
			PlacementDescription = r.PlacementDescription,
			Photos = r.Photos,
			LayerData = r.LayerData,
		};

		/// <summary>Gives every list the seed left out an empty list, all the way down, as the app reads them without a null check.</summary>
		static void FillLists(object o)
		{
			if (o == null || o is string || o is byte[] || o.GetType().IsValueType)
				return;
			if (o is IEnumerable items)
			{
				foreach (var item in items)
					FillLists(item);
				return;
			}
			foreach (var p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
			{
				if (p.GetValue(o) == null && p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
					p.SetValue(o, Activator.CreateInstance(p.PropertyType));
				FillLists(p.GetValue(o));
			}
			foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				FillLists(f.GetValue(o));
		}
	}
}
