/*
 * A form entry whose value is formatted text, shown in a multi-line cell with a disclosure
 * indicator, that calls Clicked when tapped. Plain string values are converted with
 * GetDefaultValueFormattedString.
 */
using System;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
    public class NavigateMultiLineFormEntry : FormEntry<FormattedString>
    {
        public Action Clicked;

        public NavigateMultiLineFormEntry()
        {
            CellAccessory = AccessoryType.DisclosureIndicator;
        }

        public NavigateMultiLineFormEntry(FormattedString value) : this()
        {
            Value = value;
        }

        public NavigateMultiLineFormEntry(string label, FormattedString value) : this()
        {
            Label = label;
            Value = value;
        }

        public NavigateMultiLineFormEntry(string label, string value) : this(label, value.GetDefaultValueFormattedString())
        {
        }

        /// <summary>
        /// This constructor cannot chain to this(), so it sets the disclosure accessory itself;
        /// every constructor leaves it set.
        /// </summary>
        public NavigateMultiLineFormEntry(System.ComponentModel.INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) :
            base(bindingContext, propertyName, visiblePropertyName)
        {
            CellAccessory = AccessoryType.DisclosureIndicator;
        }

        public override Cell GetCell()
        {
            var cell = new NavigateMultiLineCell(this);
            // Clicked is read when the tap happens, so it may be assigned after GetCell.
            cell.Tapped += (s, e) => { Clicked?.Invoke(); };
            SetAccessoryType(cell);
            return cell;
        }
    }
}
