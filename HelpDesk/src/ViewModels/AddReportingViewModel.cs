/*
 * Backs the form for creating a help-desk service request. The target can be a scanned QR object
 * with a building, a coordinate with an optional lot, or a lot alone, and each is set through one
 * of the three constructors. The Building, Location, Lot and Topic setters raise change
 * notifications for the display strings derived from them, so the page's summary lines update as
 * soon as the target changes. Send validates the form, copies the target, topic, texts and photos
 * into the shared Reporting object, and then raises SendHandler. The info and history commands
 * only forward to events for the page to handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Calbedex.Shared.Geometry2D;
using FM;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Database;
using FM.Service;
using Xamarin.Forms;


namespace HelpDesk.ViewModels
{
    public class AddReportingViewModel : ViewModelBase
    {
        /// <summary>
        /// There is one instance per view model, and Send only overwrites the fields of the target
        /// branch it takes.
        /// </summary>
        public HelpDeskServiceRequest Reporting = new HelpDeskServiceRequest();

        /// <summary>
        /// Raised by ValidateForm with the labels of the missing fields. On iOS the list can
        /// include the description; on other platforms it can only hold the topic.
        /// </summary>
        public event EventHandler<List<string>> MissingFieldsHandler;
        /// <summary>
        /// Raised at the end of a successful Send, after Reporting has been filled.
        /// </summary>
        public event EventHandler SendHandler;

        /// <summary>
        /// Raised with null event args by InfoButtonClickCommand, and HistoryButtonClickHandler
        /// likewise by HistoryButtonClickCommand.
        /// </summary>
        public event EventHandler InfoButtonClickHandler;
        public event EventHandler HistoryButtonClickHandler;

        private ICommand sendCommand;
        public ICommand SendCommand
        {
            get { return sendCommand; }
            // The setter is private because the commands are assigned in Init; the equality check
            // skips a redundant notification.
            private set
            {
                if (Equals(sendCommand, value))
                {
                    return;
                }
                sendCommand = value;
                OnPropertyChanged(nameof(SendCommand));
            }
        }

        private ICommand infoButtonClickCommand;
        public ICommand InfoButtonClickCommand
        {
            get { return infoButtonClickCommand; }
            private set
            {
                if (Equals(infoButtonClickCommand, value))
                {
                    return;
                }
                infoButtonClickCommand = value;
                OnPropertyChanged(nameof(InfoButtonClickCommand));
            }
        }

        private ICommand historyButtonClickCommand;
        public ICommand HistoryButtonClickCommand
        {
            get { return historyButtonClickCommand; }
            private set
            {
                if (Equals(historyButtonClickCommand, value))
                {
                    return;
                }
                historyButtonClickCommand = value;
                OnPropertyChanged(nameof(HistoryButtonClickCommand));
            }
        }

        /// <summary>
        /// These are read straight from Settings on each access, and no change notification is
        /// raised for them.
        /// </summary>
        public bool IncludeComplaint => Settings.HasRightsToComplain;
        public bool ShowInfoButton => Settings.IncludeExtendedInfo;
        public string PrimaryInfo => GetLocationName();

        /// <summary>
        /// Second summary line, in the same priority as GetLocationName. A building shows its
        /// address. A coordinate shows the lot name, or an empty string without a lot. A lot alone
        /// shows its estate and location names joined by " - ".
        /// </summary>
        public string SecondaryInfo
        {
            get
            {
                if (Building != null)
                {
                    return Building.Address;
                }
                if (Location != null)
                {
                    if (Lot == null)
                    {
                        return "";
                    }
                    return Lot.Name;
                }
                if (Lot != null)
                {
                    return $"{Lot.EstateName} - {Lot.LocationName}";
                }
                return "";
            }
        }

        /// <summary>
        /// Third summary line, filled only for a building or for a coordinate with a lot. A lot
        /// alone gives an empty string because its estate and location already appear in
        /// SecondaryInfo.
        /// </summary>
        public string TertiaryInfo
        {
            get
            {
                if (Building != null)
                {
                    return $"{Building.EstateName} - {Building.LocationName}";
                }
                if (Location != null)
                {
                    if (Lot == null)
                    {
                        return "";
                    }
                    return $"{Lot.EstateName} - {Lot.LocationName}";
                }
                return "";
            }
        }

        /// <summary>
        /// Primary summary line, checked in the order building, coordinate, lot. The coordinate is
        /// printed with the invariant culture so the decimal separator is a dot on any device; for
        /// example, X 55.5 and Y 12.25 give "55.5, 12.25".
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
            // Location == null always holds here, since the previous branch returned whenever a
            // coordinate was set.
            if (Location == null && Lot != null)
            {
                return Lot.Name;
            }
            return "";
        }

        /// <summary>
        /// For example, a building named A in estate E at location P gives "A (E - P)".
        /// </summary>
        public string BuildingName => Building != null ? $"{Building.Name} ({Building.EstateName} - {Building.LocationName})" : "";

        public string TopicName => Topic?.Name ?? "";

        public bool TopicSelected => Topic != null;
        public bool IsQrObject => QrObject != null;
        /// <summary>
        /// Backing field for Photos. It starts as an empty collection, so Send can project it even
        /// when no photo was added.
        /// </summary>
        private ObservableCollection<PhotoFile> photos = new ObservableCollection<PhotoFile>();

        private QRObject qrObject;
        public QRObject QrObject
        {
            get { return qrObject; }
            set
            {
                if (Equals(qrObject, value))
                {
                    return;
                }
                qrObject = value;
                // IsQrObject is derived from this field, so it is notified as well.
                OnPropertyChanged(nameof(IsQrObject));
                OnPropertyChanged(nameof(QrObject));
            }
        }

        private Building building;
        public Building Building
        {
            get { return building; }
            set
            {
                if (Equals(building, value))
                {
                    return;
                }
                // Building feeds all three summary lines and BuildingName, so each of them is
                // notified again.
                building = value;
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged(nameof(SecondaryInfo));
                OnPropertyChanged(nameof(TertiaryInfo));
                OnPropertyChanged(nameof(BuildingName));
                OnPropertyChanged(nameof(Building));
            }
        }

        private Double2? location;
        public Double2? Location
        {
            get { return location; }
            set
            {
                if (Equals(location, value))
                {
                    return;
                }
                // Clearing the point (null) compares unequal to a set value, so the summary lines
                // are notified in that case too.
                location = value;
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged(nameof(SecondaryInfo));
                OnPropertyChanged(nameof(TertiaryInfo));
                OnPropertyChanged(nameof(Location));
            }
        }

        private Lot lot;
        public Lot Lot
        {
            get { return lot; }
            set
            {
                if (Equals(lot, value))
                {
                    return;
                }
                lot = value;
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged(nameof(SecondaryInfo));
                OnPropertyChanged(nameof(TertiaryInfo));
                OnPropertyChanged(nameof(Lot));
            }
        }

        private TopicMobile topic;
        public TopicMobile Topic
        {
            get { return topic; }
            set
            {
                if (Equals(topic, value))
                {
                    return;
                }
                topic = value;
                OnPropertyChanged(nameof(TopicName));
                OnPropertyChanged(nameof(TopicSelected));
                OnPropertyChanged(nameof(Topic));
            }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                // string.Equals compares ordinally, so a change of letter case alone still counts
                // as a change.
                if (string.Equals(description, value))
                {
                    return;
                }
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private string placementDescription;
        public string PlacementDescription
        {
            get => placementDescription;
            set
            {
                if (string.Equals(placementDescription, value))
                {
                    return;
                }
                placementDescription = value;
                OnPropertyChanged(nameof(PlacementDescription));
            }
        }

        private bool isComplaint;
        public bool IsComplaint
        {
            get
            {
                return isComplaint;
            }
            set
            {
                if (isComplaint == value)
                {
                    return;
                }
                isComplaint = value;
                OnPropertyChanged(nameof(IsComplaint));
            }
        }

        public ObservableCollection<PhotoFile> Photos
        {
            get { return photos; }
            set
            {
                // Replacing the collection is detected by reference; edits inside the existing
                // collection notify through ObservableCollection itself.
                if (ReferenceEquals(photos, value))
                {
                    return;
                }
                photos = value;
                OnPropertyChanged(nameof(Photos));
            }
        }

        public AddReportingViewModel(TopicMobile topic, QRObject scannedObject, Building building)
        {
            // Init runs first so that the title and the commands are set before the target fields.
            Init();
            Building = building;
            Topic = topic;
            QrObject = scannedObject;
        }

        /// <summary>
        /// Coordinate target. The lot may be null, and then Send only fills the latitude and
        /// longitude.
        /// </summary>
        public AddReportingViewModel(TopicMobile topic, Double2? location, Lot lot)
        {
            Init();
            Topic = topic;
            Location = location;
            Lot = lot;
        }

        /// <summary>
        /// Lot-only target, with no building, coordinate or QR object.
        /// </summary>
        public AddReportingViewModel(TopicMobile topic, Lot lot)
        {
            Init();
            Topic = topic;
            Lot = lot;
        }

        private void Init()
        {
            PageTitle = L.T("Ticket");
            SendCommand = new ClickCommand(Send);

            InfoButtonClickCommand = new ClickCommand(() =>
            {
                InfoButtonClickHandler?.Invoke(this, null);
            });

            HistoryButtonClickCommand = new ClickCommand(() =>
            {
                HistoryButtonClickHandler?.Invoke(this, null);
            });
        }

        public void Send()
        {
            if (!ValidateForm())
            {
                return;
            }

            // Exactly one target branch runs: a QR object takes precedence over a building, a
            // building over a coordinate, and a coordinate over a lot alone.
            if (QrObject != null)
            {
                Reporting.ObjectMasterID = QrObject.MasterID;
                Reporting.CyvaNixObjectType = (int)QrObject.ObjectType;
            }
            else if (Building != null)
            {
                Reporting.ObjectMasterID = Building.MasterID;
                Reporting.CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.Building;
            }
            else if (Location != null)
            {
                // With a coordinate, the lot becomes the reported object only when one is present,
                // but the coordinate is always copied.
                if (Lot != null)
                {
                    Reporting.ObjectMasterID = Lot.MasterID;
                    Reporting.LotMasterID = Lot.MasterID;
                    Reporting.CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.Lot;
                }
                // X is written to Latitude and Y to Longitude.
                Reporting.Latitude = Location.Value.X;
                Reporting.Longitude = Location.Value.Y;
            }
            else if (Lot != null)
            {
                Reporting.ObjectMasterID = Lot.MasterID;
                Reporting.LotMasterID = Lot.MasterID;
                Reporting.CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.Lot;
            }

            // Topic is non-null here because ValidateForm rejects a missing topic.
            Reporting.TopicMasterID = Topic.MasterId;
            Reporting.IsComplaint = IsComplaint;

            // The cleaned text is written back through the setters, so the bound fields also show
            // the cleaned text.
            Description = Description.Clean();
            PlacementDescription = PlacementDescription.Clean();

            Reporting.RequestDescription = Description;
            Reporting.PlacementDescription = PlacementDescription;

            // Each photo is sent as its edited image bytes.
            Reporting.Photos =
                Photos.Select(x => new MobilePhoto
                {
                    Data = x.EditedImageBytes
                }).ToList();

            SendHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true only when a topic with a positive MasterId is set and the description
        /// contains non-whitespace text.
        /// </summary>
        private bool ValidateForm()
        {
            var fieldsOk = true;
            var missingFields = new List<string>();

            if (Topic == null || Topic.MasterId <= 0)
            {
                missingFields.Add(L.T("Topic"));
            }

            // On platforms other than iOS the description is not listed. The form is still
            // rejected through fieldsOk, and the Description notification lets the page react to
            // the empty field.
            if (string.IsNullOrWhiteSpace(Description))
            {
                fieldsOk = false;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    missingFields.Add(L.T("Description"));
                }
                OnPropertyChanged(nameof(Description));
            }

            // The handler fires only when something is listed. On other platforms, an empty
            // description alone therefore returns false without raising it.
            if (missingFields.Count > 0)
            {
                MissingFieldsHandler?.Invoke(this, missingFields);
            }

            return (missingFields.Count == 0 && fieldsOk);
        }

        /// <summary>
        /// Returns the topics offered for the target. A building restricts them by its own topic
        /// ids. Otherwise the cache is asked for the QR object's topics, narrowed to its
        /// AvailableTopicMasterIds when that list is not empty.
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
