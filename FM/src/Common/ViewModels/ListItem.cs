/*
 * Turns either a building or a lot into one display row for a selectable list. It copies the name
 * and detail, measures the distance from the saved position, and formats that distance as text.
 * Two flags decide whether the row shows a checkmark and, if so, which kind.
 */
using FM.Common.Caching;
using Common.Extensions;
using Common.Utilities;

namespace FM.Common.ViewModels
{
    public class ListItem
    {
        public string Name { get; set; }
        public string Detail { get; set; }
        public double Distance { get; set; }
        public string DistanceText { get; set; }
        public bool Checked { get; set; }
        public bool HasChecked { get; set; }

        /// <summary>
        /// HasChecked false gives no checkmark at all; otherwise Checked picks the filled mark over
        /// the bordered one. The value is computed on each read and is not announced through a
        /// property change.
        /// </summary>
        public AccessoryType Accessory 
        {
            get { return !HasChecked ? AccessoryType.None : Checked ? AccessoryType.Checkmark : AccessoryType.CheckmarkBorder; }
        }

        public Building Building;
        public ListItem(Building b, bool hasChecked, bool @checked)
        {
            this.Building = b;
            this.Name = b.NameAndAlternativeName;
            this.Detail = b.Detail;
            this.Distance = LocationHelper.SavedPosition.GetDistanceTo(b.Latitude, b.Longitude);
            // N1 keeps one decimal, so a distance of 12.36 becomes "12.4 km"; the separators
            // follow the current culture.
            this.DistanceText = $"{Distance:N1} km";
            this.HasChecked = hasChecked;
            this.Checked = @checked;
        }

        public Lot Lot;
        public ListItem(Lot l, bool hasChecked, bool @checked)
        {
            this.Lot = l;
            this.Name = l.Name;
            // A lot has no single detail field, so its detail is built from the estate and
            // location names, e.g. "North Estate (Block C)".
            this.Detail = $"{l.EstateName} ({l.LocationName})";
            this.Distance = LocationHelper.SavedPosition.GetDistanceTo(l.Latitude, l.Longitude);
            this.DistanceText = $"{Distance:N1} km";
            this.HasChecked = hasChecked;
            this.Checked = @checked;
        }
    }
}
