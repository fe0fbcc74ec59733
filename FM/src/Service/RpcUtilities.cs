/*
 * Helpers that create blank assets, tickets and work orders, turn a ticket into a work order, and
 * format location info for helpdesk objects. New records get a fresh GUID and empty layer data
 * lists. Tickets and work orders also get the current user and section from the organisation
 * cache. ToWorkOrder copies the ticket's location, contacts and assignment into an urgent work
 * order titled from its topic and description. GetFormattedDescription combines GetTitle and
 * GetDetail, and both look up buildings in the building cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Caching;
using Common.Models;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using FM.Common.Caching;
using FM.Common.Helpers;
using FM.Service.Topologies;
using Xamarin.Forms;

namespace FM.Service
{
    public static class RpcUtilities
    {
        public static Double2 CoordinateToDouble2(Coordinate coor)
        {
            // Latitude becomes the first component and longitude the second.
            return new Double2(coor.Latitude, coor.Longitude);
        }

        public static AssetMobile GetNewAsset()
        {
            // The classification defaults to the one last used, read from the user's cached
            // config.
            return new AssetMobile
            {
                GUID = Guid.NewGuid().ToString(),
                LayerData = new List<LayerFieldInstanceMobile>(),
                ClassificationMasterID = UserCache.Instance.Config.LastUsedClassificationMasterID
            };
        }

        public static TicketMobile GetEmptyTicket()
        {
            // If no current user is found, both assignment IDs fall back to 0.
            var currentUser = UserCache.Instance.OrganisationCache.FindCurrentUser();
            return new TicketMobile
            {
                GUID = Guid.NewGuid().ToString(),
                LayerData = new List<LayerFieldInstanceMobile>(),
                Action = WorkOrderActionEnum.Edit,
                HDStatus = HelpDeskStatusEnum.New,
                AssignedUserMasterID = currentUser?.MasterID ?? 0,
                AssignedSectionMasterID = currentUser?.SectionID ?? 0,
            };
        }

        public static WorkOrderMobile GetEmptyWorkOrder()
        {
            var currentUser = UserCache.Instance.OrganisationCache.FindCurrentUser();
            // Starts as an editable one-day work order ending now, with MinutesRegistered set to
            // -1.
            return new WorkOrderMobile
            {
                GUID = Guid.NewGuid().ToString(),
                WorkOrderLayerData = new List<LayerFieldInstanceMobile>(),
                Action = WorkOrderActionEnum.Edit,
                Status = WorkOrderStatusEnum.New,
                Duration = 1,
                EndDate = DateTime.Now,
                AssignedUserMasterID = currentUser?.MasterID ?? 0,
                AssignedSectionMasterID = currentUser?.SectionID ?? 0,
                MinutesRegistered = -1,
                HelpdeskInfos = new List<HelpdeskObjectInfo>(),
                IsEditable = true
            };
        }

        public static WorkOrderMobile ToWorkOrder(this TicketMobile hd)
        {
            // The title is the topic, a colon, then the description, cut to its first 60
            // characters plus "..." when longer, so a 100-character description keeps only its
            // first 60.
            string title = hd.TopicName + ":";
            if (hd.Description.Length > 60)
            {
                title += " " + hd.Description.Substring(0, 60) + "...";
            }
            else
            {
                title += " " + hd.Description;
            }
            // "\r\n" is replaced before the single characters so a Windows line break becomes one
            // space, not two; tabs also turn into spaces.
            title = title.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');

            // if the workorder is due today or has expired, we want to avoid sending a non-integer amount of days
            if (hd.DeadlineDaysAfter <= 0)
            {
                // This writes back to the ticket passed in: a value such as -3 becomes 0, so the
                // end date falls on today.
                hd.DeadlineDaysAfter = 0;
            }

            // The work order starts from the helpdesk flow and links back to the ticket through
            // its MasterID.
            var wo = new WorkOrderMobile
            {
                Name = title,
                Action = WorkOrderActionEnum.StartHelpDesk,
                StartHelpDeskAction = WorkOrderActionEnum.Edit,
                Status = WorkOrderStatusEnum.New,
                RelatedBuildingMasterID = hd.RelatedBuildingMasterID,
                RelatedRoomMasterID = hd.RelatedRoomMasterID,
                RelatedBuildingPartMasterID = hd.RelatedBuildingPartMasterID,
                RelatedHelpDeskMasterIDs = new List<int> { hd.MasterID },
                Description = hd.Description,
                Type = WorkOrderTypeEnum.Urgent,
                AssignedSectionMasterID = hd.AssignedSectionMasterID,
                AssignedUserMasterID = hd.AssignedUserMasterID,
                Duration = 1,
                EndDate = DateTools.AddDaysKeepTimeOfDay(DateTime.Now.Date, hd.DeadlineDaysAfter),
                MinutesRegistered = -1,
                WorkOrderLayerData = new List<LayerFieldInstanceMobile>(),
                HelpdeskInfos = new List<HelpdeskObjectInfo>(),
                IsEditable = true,
            };

            // Every copied contact is tagged as a Reporter.
            wo.ContactPersons = hd.ContactPersons.Select(c => new MobileContactPerson
            {
                Company = c.Company,
                CompanyMasterID = c.CompanyMasterID,
                ContactType = ContactTypeEnum.Reporter,
                Description = c.Description,
                Email = c.Email,
                MasterID = c.MasterID,
                Name = c.Name,
                PhoneNumber = c.PhoneNumber,
                SectionMasterID = c.SectionMasterID
            }).ToList();

            // Coordinates are copied only when both are present; otherwise the work order keeps
            // its defaults.
            if (hd.Latitude != null && hd.Longitude != null)
            {
                wo.Latitude = hd.Latitude ?? double.NaN;
                wo.Longitude = hd.Longitude ?? double.NaN;
            }

            if (hd.LotMasterID.HasValue)
            {
                wo.RelatedLotMasterID = hd.LotMasterID.Value;
            }

            return wo;
        }

        public static FormattedString GetFormattedDescription(this HelpdeskObjectInfo m)
        {
            return new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        // The title is bold at size 20. The detail follows on a new line in the
                        // platform's small label size, with its parts separated by newlines.
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20,
                        Text = m.GetTitle(),
                    },
                    new Span
                    {
                        Text = "\n" + m.GetDetail("\n"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    },
                }
            };
        }

        public static string GetTitle(this HelpdeskObjectInfo m)
        {
            switch (m.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Room:
                    return m.RoomCategory + ", " + m.RoomName;
                case CyvaNixObjectTypeEnum.Building:
                    // An unknown building gives an empty title rather than null.
                    return BuildingCache.Instance.GetBuilding(m.BuildingMasterId)?.Name ?? "";
                case CyvaNixObjectTypeEnum.BP_BuildingPart:
                    return m.ClassificationName + ", " + m.AssetLabel;
                // Other object types have no title.
                default:
                    return "";
            }
        }

        public static string GetDetail(this HelpdeskObjectInfo m, string separator)
        {
            var building = BuildingCache.Instance.GetBuilding(m.BuildingMasterId);
            // Without a cached building there are no details for any object type.
            if (building == null) return "";
            switch (m.ObjectType)
            {
                case CyvaNixObjectTypeEnum.Room:
                // Rooms and building parts show the building name and location, while buildings
                // show only the location; both are followed by the address after the separator.
                case CyvaNixObjectTypeEnum.BP_BuildingPart:
                    return "Placering: " + building.Name + ", " + building.LocationName + separator + "Adresse: " + building.Address;
                case CyvaNixObjectTypeEnum.Building:
                    return "Lokation: " + building.LocationName + separator + "Adresse: " + building.Address;
                default:
                    return "";
            }
        }
    }
}
