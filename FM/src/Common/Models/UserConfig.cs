/*
 * Per-user app state kept through SettingsBase under a key prefix: last-used building, floor,
 * room, classification and drawing selections, sort order, a one-time alert flag, the last work
 * order position and the current work order.
 */
using Common.Models;
using Calbedex.Shared.Geometry2D;
using System;

namespace FM.Common.Models
{
    public class UserConfig : SettingsBase
    {
        public bool SettingsMigrated { get; set; }

        public RoomListType RoomListType { get; set; }

        /// <summary>
        /// Public field, so writing it directly skips the resets done by the property below.
        /// </summary>
        public int _lastUsedBuildingMasterID = 0;
        public int LastUsedBuildingMasterID 
        {
            get => _lastUsedBuildingMasterID;
            // Choosing a building resets the remembered room, floor and drawing floor to 0, so
            // they never refer to the earlier building. The drawing building and drawing ids keep
            // their values.
            set {
                _lastUsedBuildingMasterID = value;
                LastUsedRoomMasterID = 0;

                LastUsedDrawingFloorMasterID = 0;

                LastUsedFloorMasterID = 0;
            }
        }
        public int LastUsedFloorMasterID { get; set; }
        public int LastUsedRoomMasterID { get; set; }
        public int LastUsedClassificationMasterID { get; set; }

        public int LastUsedDrawingBuildingMasterID { get; set; }
        public int LastUsedDrawingFloorMasterID { get; set; }
        public int LastUsedDrawingMasterID { get; set; }

        public bool ReverseSortOrder { get; set; } = false;

        public bool ShownUserPreventivePlanAlert { get; set; } = false;

        public bool LastWorkOrderPlacedOnPosition { get; set; }
        public Double2 LastWorkOrderPosition { get; set; }

        /// <summary>
        /// Starts at -1 rather than 0 before any work order is stored.
        /// </summary>
        public int CurrentWorkOrderMasterID { get; set; } = -1;
        public DateTime? CurrentWorkOrderStarted { get; set; }

        public UserConfig(string prefix) : base(typeof(UserConfig))
        {
            Prefix = prefix;
        }
    }
}
