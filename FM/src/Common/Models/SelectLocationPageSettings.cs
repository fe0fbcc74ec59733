/*
 * Options for a location-selection map page: whether to show the selected lot name, whether to
 * zoom to a chosen building or lot, and the fill colors for normal and selected shapes.
 */
using FM.Common.Caching;
using FM.Common.ViewModels;
using FM.Service;
using System;

namespace FM.Common.Models
{
    public class SelectLocationPageSettings
    {
        public bool ShowSelectedLotName = true;
        public bool ZoomToBoundsForBuilding = true;
        public bool ZoomToBoundsForLot = true;
        public uint BuildingColor = 0x99005588u;
        public uint SelectedBuildingColor = 0x99ff0000u;
        public uint LotColor = 0x99005588u;
        public uint SelectedLotColor = 0x99ff0000u;
        public SelectLocationType Type = SelectLocationType.BuildingLotAndGps;
        public LocationContext LocationContext = WS.IsHelpDesk ? LocationContext.HelpDesk : LocationContext.MaintenancePlanning;

        /// <summary>
        /// This is the only constructor, so the Type and LocationContext initializers are always
        /// replaced by its arguments. WS.IsHelpDesk is still read while the object is constructed.
        /// </summary>
        public SelectLocationPageSettings(SelectLocationType type, LocationContext locationContext)
        {
            this.Type = type;
            this.LocationContext = locationContext;
        }
    }
}
