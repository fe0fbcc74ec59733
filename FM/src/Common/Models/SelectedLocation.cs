/*
 * Holds a chosen building, lot and optional position; any of them may be null.
 */
using Calbedex.Shared.Geometry2D;
using FM.Common.Caching;

namespace FM.Common.Models
{
    public class SelectedLocation
    {
        public Building SelectedBuilding { get; set; }
        public Lot SelectedLot { get; set; }
        public Double2? SelectedPosition { get; set; }
    }
}
