/*
 * Backs the topic picker for a report: each constructor fixes the reporting context (a lot, a
 * position, a room or a QR-scanned object, with or without a building) and fills the searchable
 * list from TopicCache for that context. Building, Lot and Location feed the three info lines,
 * which are recomputed on every read. For a QR object while online with account info loaded,
 * cached topics show first, then the object info is fetched and the list is reloaded when a
 * callback arrives. Search matches the words of a topic's name, and the list is ordered by name.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using Calbedex.Shared.Geometry2D;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Rooms.Caching;
using FM.Service;
using static FM.Service.WS;
using Plugin.Connectivity;
using Xamarin.Forms;
using CalbedexUtil = Common.Utilities.CalbedexUtil;
using TopicCache = FM.Common.Caching.TopicCache;
using L = Common.Utilities.L;

namespace FM.Common.ViewModels
{
    public class SelectTopicViewModel : ViewModelSearchable<TopicMobile>
    {
        public event EventHandler InfoButtonClickHandler;
        public event EventHandler HistoryButtonClickHandler;

        public bool IsBeforeReportingPage
        {
            get { return _IsBeforeReportingPage; }
            set
            {
                if (_IsBeforeReportingPage == value) return;
                _IsBeforeReportingPage = value;
                OnPropertyChanged();
            }
        }

        public bool IsQrObject => QrObject != null;

        /// <summary>
        /// Read from the stored settings on each access, not cached, and not announced when those
        /// settings change.
        /// </summary>
        public bool ShowInfoButton => Database.Settings.IncludeExtendedInfo;

        public ICommand InfoButtonClickCommand
        {
            get { return _InfoButtonClickCommand; }
            private set
            {
                if (Equals(_InfoButtonClickCommand, value)) return;
                _InfoButtonClickCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand HistoryButtonClickCommand
        {
            get { return _HistoryButtonClickCommand; }
            private set
            {
                if (Equals(_HistoryButtonClickCommand, value)) return;
                _HistoryButtonClickCommand = value;
                OnPropertyChanged();
            }
        }

        public string PrimaryInfo => GetLocationName();

        public string SecondaryInfo => GetSecondaryInfomation();

        public string TertiaryInfo => GetTertiaryInfomation();

        /// <summary>
        /// A building takes precedence over a lot, so with both set the second line is the
        /// building's address.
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
                // Example: estate "Park" and location "Town" give "Park - Town".
                return $"{Building.EstateName} - {Building.LocationName}";
            }

            if (Lot != null)
            {
                return $"{Lot.EstateName} - {Lot.LocationName}";
            }

            return "";
        }

        /// <summary>
        /// The order is building name, then coordinates, then lot name. Coordinates use the
        /// invariant culture, so (12.5, 3.25) reads "12.5, 3.25" regardless of device locale.
        /// </summary>
        private string GetLocationName()
        {
            if (Building != null)
            {
                return Building.Name;
            }

            if (Location.HasValue)
            {
                return
                    $"{Location.Value.X.ToString(CultureInfo.InvariantCulture)}, {Location.Value.Y.ToString(CultureInfo.InvariantCulture)}";
            }

            if (Location == null && Lot != null)
            {
                return Lot.Name;
            }

            return "";
        }

        public QRObject QrObject
        {
            get { return _QrObject; }
            set
            {
                if (Equals(_QrObject, value)) return;
                _QrObject = value;
                // IsQrObject derives from this property, so it is announced first.
                OnPropertyChanged(nameof(IsQrObject));
                OnPropertyChanged();
            }
        }

        public Building Building
        {
            get { return _Building; }
            set
            {
                if (Equals(_Building, value)) return;
                _Building = value;
                // All three info lines read Building, so each is re-announced.
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged(nameof(SecondaryInfo));
                OnPropertyChanged(nameof(TertiaryInfo));
                OnPropertyChanged();
            }
        }

        public Lot Lot
        {
            get { return _Lot; }
            set
            {
                if (Equals(_Lot, value)) return;
                _Lot = value;
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged(nameof(SecondaryInfo));
                OnPropertyChanged(nameof(TertiaryInfo));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only PrimaryInfo uses the position, so it is the only derived line refreshed here.
        /// </summary>
        public Double2? Location
        {
            get { return _Location; }
            set
            {
                // Nullable.Equals compares the values, and treats two nulls as equal, so an
                // unchanged position raises nothing.
                if (Nullable.Equals(_Location, value)) return;
                _Location = value;
                OnPropertyChanged(nameof(PrimaryInfo));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Lot is set before Location, so the info lines already show the lot when the position
        /// arrives. With a lot, topics come from that lot. With only a position, all lots' topics
        /// are used. With neither, the list is left unset.
        /// </summary>
        public SelectTopicViewModel(Double2? location, Lot lot, bool isBeforeReportingPage)
        {
            Init(isBeforeReportingPage);
            Lot = lot;
            Location = location;

            if (lot != null)
            {
                var topics = TopicCache.Instance.GetTopics(lot);
                SetCollectionFromList(topics);
            }
            else if (location != null)
            {
                var topics = TopicCache.Instance.GetTopicsForAllLots();
                SetCollectionFromList(topics);
            }
        }

        /// <summary>
        /// A null lot falls back to the topics of all lots.
        /// </summary>
        public SelectTopicViewModel(Lot lot, bool isBeforeReportingPage)
        {
            Init(isBeforeReportingPage);
            Lot = lot;
            var topics = lot != null
                ? TopicCache.Instance.GetTopics(lot)
                : TopicCache.Instance.GetTopicsForAllLots();
            SetCollectionFromList(topics);
        }

        /// <summary>
        /// Builds a room QR object from the cached room, so a non-null building and a room present
        /// in RoomReportCache are required; both are dereferenced. Topics come from the building's
        /// available topic IDs, not from the room.
        /// </summary>
        public SelectTopicViewModel(int roomMasterID, Building building, bool isBeforeReportingPage)
        {
            Init(isBeforeReportingPage);
            var room = RoomReportCache.Instance.GetRoom(roomMasterID);
            QrObject = new QRObject { MasterID = roomMasterID, ObjectType = CyvaNixObjectTypeEnum.Room, BuildingMasterId = building.MasterID, RoomName = room.RoomName, 
                RoomCategory = room.CategoryText, Building = building, QRCodeVersion = 2};

            Building = building;
            var topics = TopicCache.Instance.GetTopics(building.AvailableTopicMasterIds);
            SetCollectionFromList(topics);
        }

        /// <summary>
        /// With a QR object, topics come from it. Without one, the building is used and must be
        /// non-null, since its topic IDs are read.
        /// </summary>
        public SelectTopicViewModel(QRObject qr, Building building, bool isBeforeReportingPage)
        {
            Init(isBeforeReportingPage);

            if (qr != null)
            {
                QrObject = qr;

                if (qr.Building != null)
                {
                    // The QR object's own building wins over the building argument and is wrapped
                    // in a new Building instance.
                    Building = new Building(qr.Building);
                }
                else if (building != null)
                {
                    Building = building;
                }

                // Cached topics are shown at once so the list is usable while the object info
                // request is pending; IsBusy stays set until one of the two callbacks clears it.
                if (CrossConnectivity.Current.IsConnected && Database.Settings.HasAccountInfoBeenLoaded)
                {
                    var topicsForLots = TopicCache.Instance.GetTopics(QrObject.ToCommonQRObject());
                    SetCollectionFromList(topicsForLots);

                    IsBusy = true;
                    S.BeginGetObjectInfo((int)qr.ObjectType,
                        qr.MasterID, 
                        (Exception e, System.Xml.Linq.XElement x) =>
                        {
                            // This callback reloads from the current QrObject and clears the busy
                            // flag; it does not read its exception or XML arguments.
                            var topics = TopicCache.Instance.GetTopics(QrObject.ToCommonQRObject());
                            SetCollectionFromList(topics);
                            IsBusy = false;
                        },
                        ObjectInfoReceived);
                        
                }
                else
                {
                    // Offline, or before account info is loaded, only the cached topics for the
                    // scanned object are used.
                    var topics =  TopicCache.Instance.GetTopics(QrObject.ToCommonQRObject());
                    SetCollectionFromList(topics);
                }
            }
            else
            {
                Building = building;
                var CalbedexTopics = TopicCache.Instance.GetTopics(building.AvailableTopicMasterIds);
                SetCollectionFromList(CalbedexTopics);
            }
        }

        /// <summary>
        /// Shared by every constructor, so each one sets the flag, the title and both relay
        /// commands before any topics are loaded.
        /// </summary>
        private void Init(bool isBeforeReportingPage)
        {
            IsBeforeReportingPage = isBeforeReportingPage;
            PageTitle = L.T("Select topic");
            InfoButtonClickCommand = new ClickCommand(() =>
            {
                InfoButtonClickHandler?.Invoke(this, null);
            });

            HistoryButtonClickCommand = new ClickCommand(() =>
            {
                HistoryButtonClickHandler?.Invoke(this, null);
            });
        }

        /// <summary>
        /// Replaces the QR object with the fetched details. Fields not copied here, such as the
        /// object's Building, take their defaults, while this view model's Building property keeps
        /// its value. The integer object type is cast straight to the enum.
        /// </summary>
        private void ObjectInfoReceived(ObjectInfo result)
        {
            QrObject = new QRObject
            {
                QRCodeVersion = result.QRCodeVersion,
                ObjectType = (CyvaNixObjectTypeEnum) result.CyvaNixObjectType,
                MasterID = result.MasterID,
                BuildingMasterId = result.BuildingMasterId,
                AvailableTopicMasterIds = result.AvailableTopicMasterIds,
                ClassificationMasterID = result.ClassificationMasterID,
                ClassificationName = result.ClassificationName,
                AssetLabel = result.AssetLabel,
                RoomCategory = result.RoomCategory,
                RoomName = result.RoomName
            };
            
            var topics = TopicCache.Instance.GetTopics(QrObject.ToCommonQRObject());
            SetCollectionFromList(topics);
            IsBusy = false;
        }

        /// <summary>
        /// A topic matches when its name contains the words of the search text, as checked by
        /// CalbedexUtil.ContainsWords.
        /// </summary>
        protected override bool IncludeItem(string searchString, TopicMobile item)
        {
            return CalbedexUtil.ContainsWords(
                searchString,
                item.Name);
        }

        private bool _IsBeforeReportingPage;
        private ICommand _InfoButtonClickCommand;
        private ICommand _HistoryButtonClickCommand;
        private QRObject _QrObject;
        private Building _Building;
        private Lot _Lot;
        private Double2? _Location;

        protected override string GetOrderByString(TopicMobile item)
        {
            return item.Name;
        }
    }
}
