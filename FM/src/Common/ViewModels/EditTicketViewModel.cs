/*
 * Backs a ticket-entry form. Each constructor first calls Init to build the commands, then seeds
 * one starting context: a topic, a scanned object, a building, a lot, a map location, or an
 * existing ticket resolved through the caches. Setters raise change notifications for the display
 * strings computed from them. Several setters also write straight into the shared TicketMobile
 * instance, which is the record being built. Send validates the form and, for a new ticket, copies
 * the target, topic, texts and photos into TicketMobile before raising SendHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FM.Service;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Common.Utilities;
using Common.Models;
using FM.Common.Caching;
using FM.Common.Models;
using Calbedex.Shared.Geometry2D;
using FM.Rooms.Caching;
using FM.Database;

namespace FM.Common.ViewModels
{
	public class EditTicketViewModel : global::Common.ViewModels.ViewModelBase
	{
		#region Initialization

		#region Constructor

		public EditTicketViewModel(TopicMobile topic, QRObject scannedObject, Building building)
		{
			Init();
			Building = building;
			Topic = topic;
			QrObject = scannedObject;
		}

		public EditTicketViewModel(TopicMobile topic, Double2? location, Lot lot)
		{
			Init();
			Topic = topic;
			Location = location;
			Lot = lot;
		}

		public EditTicketViewModel(TopicMobile topic, Lot lot)
		{
			Init();
			Topic = topic;
			Lot = lot;
		}

		public EditTicketViewModel(QRObject scannedObject, Building building)
		{
			Init();
			Building = building;
			QrObject = scannedObject;
		}

		public EditTicketViewModel(HelpdeskObjectInfo scannedObject, Building building)
		{
			Init();
			Building = building;
			// Copies the helpdesk info into a QRObject so the rest of the class only deals with
			// one scanned-object type.
			QrObject = new QRObject
			{
				AssetLabel = scannedObject.AssetLabel,
				AvailableTopicMasterIds = scannedObject.AvailableTopicMasterIds,
				BuildingMasterId = scannedObject.BuildingMasterId,
				ClassificationMasterID = scannedObject.ClassificationMasterID,
				ClassificationName = scannedObject.ClassificationName,
				MasterID = scannedObject.MasterID,
				ObjectType = scannedObject.ObjectType,
				RoomCategory = scannedObject.RoomCategory,
				RoomName = scannedObject.RoomName
			};
		}

		public EditTicketViewModel(Building building)
		{
			Init();
			Building = building;
		}

		public EditTicketViewModel(Double2? location, Lot lot)
		{
			Init();
			Location = location;
			Lot = lot;
		}

		public EditTicketViewModel(Lot lot)
		{
			Init();
			Lot = lot;
		}

		public EditTicketViewModel(TicketMobile ticketMobile)
		{
			Init();
			// TicketMobile must be replaced before Room is assigned, because the Room setter
			// writes RelatedRoomMasterID into whichever ticket is current.
			TicketMobile = ticketMobile;
			var building = BuildingCache.Instance.GetBuilding(ticketMobile.RelatedBuildingMasterID);
			Building = building;
			if (ticketMobile.LotMasterID != null)
			{
				var lot = LotCache.Instance.GetLot(ticketMobile.LotMasterID.Value);
				Lot = lot;
			}
			// Room ids of zero or below mean no room, matching the -1 the Room setter writes when
			// a room is cleared.
			if (ticketMobile.RelatedRoomMasterID > 0)
			{
				// If the cache returns null, the setter returns early (null equals null), so the
				// ticket's room id is left untouched.
				var room = RoomReportCache.Instance.GetRoom(ticketMobile.RelatedRoomMasterID);
				Room = room;
			}
		}

		/// <summary>
		/// Send and Delete wrap the methods below; the info and history commands only forward to
		/// their events, with null event args.
		/// </summary>
		private void Init()
		{
			PageTitle = global::Common.Utilities.L.T("Ticket");
			SendCommand = new ClickCommand(Send);
			DeleteCommand = new ClickCommand(Delete);
			InfoButtonClickCommand = new ClickCommand(() => InfoButtonClickHandler?.Invoke(this, null));
			HistoryButtonClickCommand = new ClickCommand(() => HistoryButtonClickHandler?.Invoke(this, null));
		}

		#endregion Constructor

		#region Commands

		private ICommand _sendCommand;
		/// <summary>
		/// Commands are set once in Init; the Equals guard skips notifying when the same instance
		/// is assigned again.
		/// </summary>
		public ICommand SendCommand
		{
			get => _sendCommand;
			private set
			{
				if (Equals(_sendCommand, value))
				{
					return;
				}

				_sendCommand = value;
				OnPropertyChanged(nameof(SendCommand));
			}
		}

		private ICommand _deleteCommand;
		public ICommand DeleteCommand
		{
			get => _deleteCommand;
			private set
			{
				if (Equals(_deleteCommand, value))
				{
					return;
				}

				_deleteCommand = value;
				OnPropertyChanged(nameof(DeleteCommand));
			}
		}

		private ICommand _infoButtonClickCommand;
		public ICommand InfoButtonClickCommand
		{
			get => _infoButtonClickCommand;
			private set
			{
				if (Equals(_infoButtonClickCommand, value))
				{
					return;
				}

				_infoButtonClickCommand = value;
				OnPropertyChanged(nameof(InfoButtonClickCommand));
			}
		}

		private ICommand _historyButtonClickCommand;
		public ICommand HistoryButtonClickCommand
		{
			get => _historyButtonClickCommand;
			private set
			{
				if (Equals(_historyButtonClickCommand, value))
				{
					return;
				}

				_historyButtonClickCommand = value;
				OnPropertyChanged(nameof(HistoryButtonClickCommand));
			}
		}

		#endregion Commands

		#region Events

		/// <summary>
		/// Receives the localized names of the fields that failed validation.
		/// </summary>
		public event EventHandler<List<string>> MissingFieldsHandler;
		public event EventHandler SendHandler;
		public event EventHandler DeleteHandler;
		public event EventHandler InfoButtonClickHandler;
		public event EventHandler HistoryButtonClickHandler;

		#endregion Events

		#endregion Initialization

		#region Databindings

		public bool IncludeComplaint => Settings.HasRightsToComplain;

		public bool ShowInfoButton => Settings.IncludeExtendedInfo;

		public string PrimaryInfo => GetLocationName();
		public string SecondaryInfo => GetSecondaryInfomation();
		public string TertiaryInfo => GetTertiaryInfomation();

		/// <summary>
		/// Building takes precedence over lot; returns an empty string when neither is set.
		/// </summary>
		private string GetSecondaryInfomation()
		{
			if (Building != null)
			{
				return Building.Address;
			}
			if (Lot != null)
			{
				return $"{L.T("Lot")}: {Lot.Name}";
			}
			return "";
		}

		private string GetTertiaryInfomation()
		{
			if (Building != null)
			{
				return $"{Building.EstateName} - {Building.LocationName}";
			}
			if (Lot != null)
			{
				return $"{Lot.EstateName} - {Lot.LocationName}";
			}
			return "";
		}


		/// <summary>
		/// Priority is building name, then coordinates, then lot name. Invariant culture keeps '.'
		/// as the decimal mark on any device locale, so (55.6, 12.5) shows as "55.6, 12.5".
		/// </summary>
		private string GetLocationName()
		{
			if (Building != null)
			{
				return Building.Name;
			}
			if (Location != null)
			{
				return $"{Location.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {Location.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
			}
			// Reached only when Location is null, so a lot paired with a map location shows
			// coordinates instead.
			if (Location == null && Lot != null)
			{
				return Lot.Name;
			}
			return "";
		}

		public string BuildingName
		{
			get
			{
				if (Building != null)
				{
					return $"{Building.Name} ({Building.EstateName} - {Building.LocationName})";
				}
				return "";
			}
		}


		public string RoomName => Room?.Name ?? "";

		public string TopicName => Topic?.Name ?? "";

		public bool TopicSelected => Topic != null;

		public bool IsQrObject => QrObject != null;

		/// <summary>
		/// The info area is hidden for scanned objects and while editing.
		/// </summary>
		public bool ShowInfo => QrObject == null && !IsEditing;

		public bool ShowSend => TopicSelected && !IsEditing;

		private QRObject _qrObject;
		public QRObject QrObject
		{
			get => _qrObject;
			set
			{
				if (Equals(_qrObject, value))
				{
					return;
				}

				_qrObject = value;
				OnPropertyChanged(nameof(IsQrObject));
				OnPropertyChanged(nameof(ShowInfo));
				OnPropertyChanged(nameof(QrObject));
			}
		}

		private Building _building;
		/// <summary>
		/// Notifies all three info lines and BuildingName, because each is computed from Building.
		/// </summary>
		public Building Building
		{
			get => _building;
			set
			{
				if (Equals(_building, value))
				{
					return;
				}

				_building = value;
				OnPropertyChanged(nameof(PrimaryInfo));
				OnPropertyChanged(nameof(SecondaryInfo));
				OnPropertyChanged(nameof(TertiaryInfo));
				OnPropertyChanged(nameof(BuildingName));
				OnPropertyChanged(nameof(Building));
			}
		}

		Double2? _location;
		/// <summary>
		/// Only PrimaryInfo depends on Location, so it is the only derived value notified.
		/// </summary>
		public Double2? Location
		{
			get => _location;
			set
			{
				if (Equals(_location, value))
				{
					return;
				}

				_location = value;
				OnPropertyChanged(nameof(PrimaryInfo));
				OnPropertyChanged(nameof(Location));
			}
		}

		private Lot _lot;
		public Lot Lot
		{
			get => _lot;
			set
			{
				if (Equals(_lot, value))
				{
					return;
				}

				_lot = value;
				OnPropertyChanged(nameof(PrimaryInfo));
				OnPropertyChanged(nameof(SecondaryInfo));
				OnPropertyChanged(nameof(TertiaryInfo));
				OnPropertyChanged(nameof(Lot));
			}
		}

		#region Required

		private RoomMobile _room;
		/// <summary>
		/// Keeps TicketMobile.RelatedRoomMasterID in step: a room with MasterID 12 writes 12, and
		/// clearing the room writes -1. TicketMobile must not be null here.
		/// </summary>
		public RoomMobile Room
		{
			get => _room;
			set
			{
				if (Equals(_room, value))
				{
					return;
				}

				if (value != null)
				{
					_room = value;
					OnPropertyChanged(nameof(Room));
					TicketMobile.RelatedRoomMasterID = value.MasterID;
				}
				else
				{
					_room = null;
					OnPropertyChanged(nameof(Room));
					TicketMobile.RelatedRoomMasterID = -1;
				}
				OnPropertyChanged(nameof(RoomName));
			}
		}


		private TopicMobile _topic;
		public TopicMobile Topic
		{
			get => _topic;
			set
			{
				if (Equals(_topic, value))
				{
					return;
				}

				_topic = value;
				OnPropertyChanged(nameof(TopicName));
				OnPropertyChanged(nameof(TopicSelected));
				OnPropertyChanged(nameof(ShowSend));
				OnPropertyChanged(nameof(Topic));
			}
		}


		/// <summary>
		/// Has no backing field; it reads and writes the current TicketMobile.
		/// </summary>
		public string Description
		{
			get => TicketMobile.Description;
			set
			{
				// Uses an ordinal comparison, so a change in casing alone still counts as a change
				// and is written.
				if (string.Equals(Description, value, StringComparison.Ordinal))
				{
					return;
				}

				TicketMobile.Description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		#endregion

		#region Optional

		public string PlacementDescription
		{
			get => TicketMobile.PlacementDescription;
			set
			{
				if (string.Equals(PlacementDescription, value, StringComparison.Ordinal))
				{
					return;
				}

				TicketMobile.PlacementDescription = value;
				OnPropertyChanged(nameof(PlacementDescription));
			}
		}

		private bool _isComplaint;
		public bool IsComplaint
		{
			get => _isComplaint;
			set
			{
				if (_isComplaint == value)
				{
					return;
				}

				_isComplaint = value;
				OnPropertyChanged(nameof(IsComplaint));
			}

		}


		/// <summary>
		/// Converted at Send into MobilePhoto entries built from each photo's EditedImageBytes.
		/// </summary>
		private ObservableCollection<PhotoFile> _photos = new ObservableCollection<PhotoFile>();
		public ObservableCollection<PhotoFile> Photos
		{
			get => _photos;
			set
			{
				if (Equals(_photos, value))
				{
					return;
				}

				_photos = value;
				OnPropertyChanged(nameof(Photos));
			}
		}

		#endregion

		private bool _isEditing;
		public bool IsEditing
		{
			get => _isEditing;
			set
			{
				if (_isEditing == value)
				{
					return;
				}

				_isEditing = value;
				OnPropertyChanged(nameof(ShowInfo));
				OnPropertyChanged(nameof(ShowSend));
				OnPropertyChanged(nameof(IsEditing));
			}
		}

		#endregion

		#region Optional

		private Section _Section;
		public Section Section
		{
			get => _Section;
			set
			{
				if (Equals(_Section, value))
				{
					return;
				}

				_Section = value;
				OnPropertyChanged(nameof(Section));
				OnPropertyChanged(nameof(SectionName));
				// When the section id changes, writes the new id (0 for no section) and clears the
				// assigned user, because that user belonged to the old section.
				if (TicketMobile.AssignedSectionMasterID != value?.MasterID)
				{
					this.TicketMobile.AssignedSectionMasterID = value?.MasterID ?? 0;
					SectionUser = null;
				}
				// Auto-selects the user when the new section has exactly one. With none or
				// several, the user stays as it was (null when just cleared). Example: a section
				// with one user sets AssignedUserMasterID to that user's MasterID.
				var users = UserCache.Instance.OrganisationCache.SectionUsers.Where(u => u.SectionID == value?.MasterID).ToList();
				if (users.Count == 1)
				{
					SectionUser = users.First();
				}
			}
		}

		public string SectionName => Section?.Name ?? "";

		private SectionUser _SectionUser;
		public SectionUser SectionUser
		{
			get => _SectionUser;
			set
			{
				if (Equals(_SectionUser, value))
				{
					return;
				}

				_SectionUser = value;
				OnPropertyChanged(nameof(SectionUserName));
				// Writes 0 to the ticket when the user is cleared.
				this.TicketMobile.AssignedUserMasterID = value?.MasterID ?? 0;
				OnPropertyChanged(nameof(SectionUser));
			}
		}

		public string SectionUserName => SectionUser?.Name ?? "";

		#endregion

		/// <summary>
		/// Public field holding the ticket being built, by default new with status New and action
		/// Edit. The ticket constructor replaces it with an existing one.
		/// </summary>
		public TicketMobile TicketMobile = new TicketMobile()
		{
			HDStatus = HelpDeskStatusEnum.New,
			Action = WorkOrderActionEnum.Edit
		};

		#region Actions

		public void Delete()
		{
			DeleteHandler?.Invoke(this, EventArgs.Empty);
		}

		public void Send()
		{
			if (!ValidateForm())
			{
				return;
			}

			// When editing, nothing is copied into the ticket; only SendHandler is raised.
			if (!IsEditing)
			{
				// Target precedence is scanned object, then building, then map location (tagged
				// with the lot when one is set), then lot alone.
				if (QrObject != null)
				{
					TicketMobile.ObjectMasterID = QrObject.MasterID;
					TicketMobile.CyvaNixObjectType = (int) QrObject.ObjectType;
				}
				else if (Building != null)
				{
					TicketMobile.ObjectMasterID = Building.MasterID;
					TicketMobile.CyvaNixObjectType = (int) CyvaNixObjectTypeEnum.Building;
				}
				else if (Location != null)
				{
					if (Lot != null)
					{
						TicketMobile.ObjectMasterID = Lot.MasterID;
						TicketMobile.LotMasterID = Lot.MasterID;
						TicketMobile.CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.OutsideLot;
					}
					// X is stored as Latitude and Y as Longitude, whether or not a lot was set.
					TicketMobile.Latitude = Location.Value.X;
					TicketMobile.Longitude = Location.Value.Y;
				}
				else if (Lot != null)
				{
					TicketMobile.ObjectMasterID = Lot.MasterID;
					TicketMobile.LotMasterID = Lot.MasterID;
					TicketMobile.CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.OutsideLot;
				}
				// ValidateForm has already rejected a null topic, so Topic is set here.
				TicketMobile.TopicMasterID = Topic.MasterId;
				TicketMobile.IsComplaint = IsComplaint;

				// Cleaned values go back through the properties so the bound fields show the
				// cleaned text.
				Description = Description.Clean();
				PlacementDescription = PlacementDescription.Clean();

				TicketMobile.Description = Description;
				TicketMobile.PlacementDescription = PlacementDescription;

				// Rebuilt from the current Photos on every send, replacing any earlier list.
				TicketMobile.Photos = Photos.Select(x => new MobilePhoto { Data = x.EditedImageBytes }).ToList();
			}
			SendHandler?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Validation

		/// <returns>Validation result, true if form is valid.</returns>
		private bool ValidateForm()
		{
			// passed tracks only the description check; a missing topic or room fails through the
			// missingFields count.
			bool passed = true;

			var missingFields = new List<string>();

			if (Topic == null || Topic.MasterId <= 0)
			{
				missingFields.Add(L.T("Topic"));
			}

			if (string.IsNullOrWhiteSpace(Description))
			{
				passed = false;
				// The description name is added only on iOS. On other platforms an empty
				// description can fail validation with an empty list, so MissingFieldsHandler is
				// not raised.
				if (Device.RuntimePlatform == Device.iOS)
				{
					missingFields.Add(L.T("Description"));
				}
				// Re-raises Description so the bound view can refresh its state for the empty
				// field.
				OnPropertyChanged(nameof(Description));
			}
			// A room is required only when the topic demands one, the building has rooms, no room
			// was picked and no object was scanned.
			if (Topic != null && Topic.RoomRequired && Room == null && Building != null && Building.ContainsRooms && QrObject == null)
			{
				missingFields.Add(L.T("Room"));
			}


			if (missingFields.Count > 0)
			{
				MissingFieldsHandler?.Invoke(this, missingFields);
			}

			return passed && missingFields.Count == 0;
		}

		#endregion

		/// <summary>
		/// A building supplies its own available topics. Otherwise topics come from the scanned
		/// object and are narrowed to its AvailableTopicMasterIds when that list is non-empty.
		/// </summary>
		public List<TopicMobile> GetTopics()
		{
			if (Building != null)
			{
				return TopicCache.Instance.GetTopics(Building.AvailableTopicMasterIds);
			}
			var topics = TopicCache.Instance.GetTopics(QrObject.ToCommonQRObject());
			if (QrObject?.AvailableTopicMasterIds != null && QrObject.AvailableTopicMasterIds.Count > 0)
			{
				topics = topics.Where(x => QrObject.AvailableTopicMasterIds.Contains(x.MasterId)).ToList();
			}
			return topics;
		}
	}
}
