/*
 * Wraps a RoomMobile as a checkable list row: From copies the source room's display and identity
 * fields and sets Checked, which alone decides whether the row shows a checkmark.
 */
using Common.Extensions;
using FM.Service;

namespace FM.Common.ViewModels
{
    public class RoomItem : RoomMobile
    {
        public bool Checked { get; set; }

        public AccessoryType Accessory =>
            Checked 
                ? AccessoryType.Checkmark 
                : AccessoryType.None;

        /// <summary>
        /// Only the properties listed here are copied, so other RoomMobile members such as
        /// BuildingMasterId are not carried over from the source room.
        /// </summary>
        public static RoomItem From(RoomMobile b, bool @checked)
            => new RoomItem
            {
                Name = b.Name,
                RoomName = b.RoomName,
                RoomNumber = b.RoomNumber,
                AreaText = b.AreaText,
                AssetCountText = b.AssetCountText,
                CategoryText = b.CategoryText,
                Color = b.Color,
                FloorText = b.FloorText,
                MasterID = b.MasterID,
                Checked = @checked
            };
    }
}
