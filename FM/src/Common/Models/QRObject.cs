/*
 * Decodes scanned QR text into an object that describes a room or a building part, and builds
 * display text from it. Parse picks the format: text containing "|?" goes to the version 1 reader,
 * and text whose first "||" field is "v2" goes to the version 2 reader. Any other text, and any
 * exception while parsing, yields null. Setting BuildingMasterId looks the building up in the
 * shared building cache, and Detail and PrettyDescription use that building for the version 2
 * placement and address lines. A parsed object can be copied into a cache record or into a
 * helpdesk object info.
 */
using Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FM.Service;
using Calbedex.Shared.Geometry2D;

namespace FM.Common.Models
{
    public class QRObject
    {
        private int _BuildingMasterId;
        /// <summary>
        /// Holds the formatted description once PrettyDescription has built it, so later reads
        /// reuse the same object.
        /// </summary>
        private FormattedString _PrettyDescription;
        public string CustomerId { get; set; }
        public int QRCodeVersion { get; set; }

        // Common data
        public CyvaNixObjectTypeEnum ObjectType { get; set; }
        public int MasterID { get; set; }
        public int BuildingMasterId
        {
            get { return this._BuildingMasterId; }
            // Each assignment repeats the lookup. Building is set only when the id is positive and
            // the cache instance exists, and is null otherwise. ParseVersion1 never assigns this,
            // so version 1 objects have no Building.
            set
            {
                this._BuildingMasterId = value;
                Building = (this.BuildingMasterId > 0 && FM.Common.Caching.BuildingCache.Instance != null) ? Common.Caching.BuildingCache.Instance.GetBuilding(this.BuildingMasterId) : null;
            }
        }

        public BuildingInfo Building { get; set; }

        /// <summary>
        /// Parse never fills this, so it stays null unless set by the caller.
        /// </summary>
        public List<int> AvailableTopicMasterIds { get; set; }

        // BuildingParts specific data
        public int ClassificationMasterID { get; set; }
        public string ClassificationName { get; set; }
        public string AssetLabel { get; set; }

        // Room specific data
        public string RoomCategory { get; set; }
        public string RoomName { get; set; }
        public string CombinedPlacementText { get; set; }

        // Pretty data fields
        public string Title
        {
            get
            {
                // A room joins only its non-empty category and name, so two empty fields give "".
                // A building part always includes the comma. Other types give "".
                if (this.ObjectType == CyvaNixObjectTypeEnum.Room)
                {
                    var list = new List<string>();
                    if (!string.IsNullOrEmpty(RoomCategory))
                        list.Add(RoomCategory);
                    if (!string.IsNullOrEmpty(RoomName))
                        list.Add(RoomName);

                    return string.Join(", ", list);
                }
                else if (this.ObjectType == CyvaNixObjectTypeEnum.BP_BuildingPart)
                {
                    return $"{ClassificationName}, {AssetLabel}";
                }
                else
                    return "";
            }
        }

        public string Detail
        {
            get
            {
                // Version 1 rooms show the placement text built by ParseVersion1. Version 2 uses
                // the cached building's name, location and address on two lines, or "" when no
                // building was resolved.
                if (this.QRCodeVersion == 1)
                {
                    if (this.ObjectType == CyvaNixObjectTypeEnum.Room)
                        return L.T("Placement") + ": " + this.CombinedPlacementText;
                    if (this.ObjectType == CyvaNixObjectTypeEnum.BP_BuildingPart)
                        return "";
                }
                else if (this.QRCodeVersion == 2)
                {
                    if (this.Building != null)
                        return string.Format("{0}: {1}, {2}\n{3}: {4}", L.T("Placement"), this.Building.Name, this.Building.LocationName, L.T("Address"), this.Building.Address);
                    else
                        return "";
                }
                return "";
            }
        }

        public FormattedString PrettyDescription
        {
            get
            {
                // Once built, the text is not rebuilt, so later field changes are not shown. When
                // no branch matches, for example on an unset version 0, the result stays null and
                // the build is tried again on each read.
                if (this._PrettyDescription != null)
                    return this._PrettyDescription;

                if (this.QRCodeVersion == 1)
                {
                    if (this.ObjectType == CyvaNixObjectTypeEnum.Room)
                        this._PrettyDescription = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    Text = this.RoomCategory + ", " + this.RoomName,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 20,
                                },
                                new Span
                                {
                                    Text = "\n"+ L.T("Placement") + ": " + this.CombinedPlacementText,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                }
                            }
                        };
                    else if (this.ObjectType == CyvaNixObjectTypeEnum.BP_BuildingPart)
                        this._PrettyDescription = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    Text = $"{this.ClassificationName}, {this.AssetLabel}",
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 20,
                                }
                            }
                        };
                }
                else if (this.QRCodeVersion == 2)
                {
                    // For types other than room and building part, the bold span keeps no text.
                    var span = new Span
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20,
                    };

                    if (this.ObjectType == CyvaNixObjectTypeEnum.Room)
                        span.Text = this.RoomCategory + ", " + this.RoomName;

                    if (this.ObjectType == CyvaNixObjectTypeEnum.BP_BuildingPart)
                        span.Text = $"{this.ClassificationName}, {this.AssetLabel}";

                    this._PrettyDescription = new FormattedString();
                    this._PrettyDescription.Spans.Add(span);

                    // The placement and address span is added only when a building was resolved
                    // from the cache.
                    if (this.Building != null)
                        this._PrettyDescription.Spans.Add(new Span
                        {
                            Text = $"\n{L.T("Placement")}: " + this.Building.Name + ", " + this.Building.LocationName +
                                   $"\n{L.T("Address")}: " + this.Building.Address,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        });
                }

                return this._PrettyDescription;
            }
        }

        public static QRObject Parse(string qrCode)
        {
            try
            {
                // "|?" is tested first, so text that holds both separators is read as version 1. A
                // null code throws here, and the catch turns that into null.
                if (qrCode.Contains("|?"))
                    return ParseVersion1(qrCode);

                // Version ID : 
                //     v2: "ver||customerId||objectType||masterId||buildingMasterId||concreteData..."
                //  
                var parts = qrCode.Split(new string[] { "||" }, StringSplitOptions.None);
                if (parts[0].StartsWith("v"))
                {
                    // Every "v" is removed before parsing, so "v2" gives 2. A non-number throws
                    // and ends in null.
                    var version = int.Parse(parts[0].Replace("v", ""));

                    if (version == 2)
                    {
                        return ParseVersion2(parts);
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies only the type, room category, classification fields and building id. The master
        /// id, room name and asset label are not carried over.
        /// </summary>
        public Caching.CommonQRObject ToCommonQRObject()
        {
            var obj = new Caching.CommonQRObject();
            
            obj.type = this.ObjectType;
            obj.RoomCategory = this.RoomCategory;
            obj.ClassificationMasterID = this.ClassificationMasterID;
            obj.ClassificationName = this.ClassificationName;
            obj.BuildingMasterId = this.BuildingMasterId;

            return obj;
        }

        /// <summary>
        /// Fields 1 to 4 are common to all types. A room needs at least 7 fields and a building
        /// part 8. With fewer, indexing throws and Parse returns null, and extra fields are
        /// ignored.
        /// </summary>
        static QRObject ParseVersion2(string[] parts)
        {
            var qrObj = new QRObject();
            qrObj.QRCodeVersion = 2;
            qrObj.CustomerId = parts[1];
            qrObj.ObjectType = (CyvaNixObjectTypeEnum)int.Parse(parts[2]);
            qrObj.MasterID = int.Parse(parts[3]);
            // A blank building field becomes 0, and because this goes through the setter, Building
            // ends up null.
            qrObj.BuildingMasterId = !string.IsNullOrWhiteSpace(parts[4]) ? int.Parse(parts[4]) : 0;

            switch (qrObj.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Room:
                    qrObj.RoomCategory = parts[5];
                    qrObj.RoomName = parts[6];
                    break;
                case CyvaNixObjectTypeEnum.BP_BuildingPart:
                    qrObj.ClassificationMasterID = int.Parse(parts[5]);
                    qrObj.ClassificationName = parts[6];
                    qrObj.AssetLabel = parts[7];
                    break;
                default:
                    return null;
            }

            return qrObj;
        }
        /// <summary>
        /// Fields come in the order customer, type and master id, followed by type-specific fields.
        /// The classification master id and the building stay 0, because version 1 carries neither.
        /// </summary>
        static QRObject ParseVersion1(string qrCode)
        {
            var qrObj = new QRObject();
            qrObj.QRCodeVersion = 1;
            var parts = qrCode.Split(new string[] { "|?" }, StringSplitOptions.None);
            qrObj.CustomerId = parts[0];
            qrObj.ObjectType = (CyvaNixObjectTypeEnum)int.Parse(parts[1]);
            qrObj.MasterID = int.Parse(parts[2]);

            switch (qrObj.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Room:
                    qrObj.RoomName = parts[5];
                    qrObj.RoomCategory = parts[6];
                    // Placement lists field 4 before field 3. For example, "A" in field 3 and "B"
                    // in field 4 give "B, A".
                    qrObj.CombinedPlacementText = parts[4] + ", " + parts[3];
                    break;
                case CyvaNixObjectTypeEnum.BP_BuildingPart:
                    // For building parts, field 3 is the asset label and field 4 the
                    // classification name. This is the reverse of the version 2 order.
                    string assetLabel = parts[3];
                    string name = parts[4];
                    qrObj.ClassificationName = name;
                    qrObj.AssetLabel = assetLabel;
                    break;
                default:
                    return null;
            }

            return qrObj;
        }
        public HelpdeskObjectInfo ToHelpdeskObjectInfo()
        {
            return new HelpdeskObjectInfo()
            {
                ObjectType = this.ObjectType,
                MasterID = this.MasterID,
                BuildingMasterId = this.BuildingMasterId,

                AvailableTopicMasterIds = this.AvailableTopicMasterIds,
                ClassificationMasterID = this.ClassificationMasterID,
                ClassificationName = this.ClassificationName,
                AssetLabel = this.AssetLabel,

                RoomCategory = this.RoomCategory,
                RoomName = this.RoomName,
            };
        }
    }
}
