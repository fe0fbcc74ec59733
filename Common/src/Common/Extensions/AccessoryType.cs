using System;
using Common.BimEngine;


namespace Common.Extensions
{
    /// <summary>
    /// Enum that determines what kind of accessory should be on a <c>TableEntry</c>.
    /// </summary>
    public enum AccessoryType
    {
        /// <summary>
        /// No accessory.
        /// </summary>
        None,
        /// <summary>
        /// Empty Accessory, just an invisible image to ensure spacing.
        /// </summary>
        Empty,
        /// <summary>
        /// Arrow image to the right of table entries
        /// </summary>
        DisclosureIndicator,
        /// <summary>
        /// Same as disclosure indicator, but also a circular ("i") button.
        /// </summary>
        DetailDisclosureButton,
        /// <summary>
        /// A checkmark image to the right of the table entries.
        /// </summary>
        Checkmark,
        /// <summary>
        /// A circular ("i") button.
        /// </summary>
        DetailButton,
        /// <summary>
        /// add "+" sign.
        /// </summary>
        Add,
        Plus = Add,
        PlusButton = Add,
        DisclosureArrow = DisclosureIndicator,
        Hidden = Empty,
        /// <summary>
        /// An empty checkbox border, for an item that can be checked.
        /// </summary>
        CheckmarkBorder,
        /// <summary>
        /// A checkmark and a circular ("i") button.
        /// </summary>
        CheckmarkDetail,
    }

}
