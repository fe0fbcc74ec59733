using System.Collections.Generic;

namespace FM.Common.Models
{
    public enum RoomListType
    {
        Unknown = 0,

        /// <summary>
        /// Shows rooms denoted on a collection of drawings, no complete list is available
        /// </summary>
        Drawing = 1,

        /// <summary>
        /// A complete list of rooms is available
        /// </summary>
        List = 2,
    }
}
