/*
 * A string form entry shown as a button cell; tapping the cell calls Clicked if one is set.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
    public class ButtonFormEntry : FormEntry<string>
    {
        public Color TextColor;
        public Action Clicked;

        public ButtonFormEntry()
        {
        }

        public ButtonFormEntry(System.ComponentModel.INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = "") :
            base(bindingContext, propertyName, visiblePropertyName)
        {
        }

        public override Cell GetCell()
        {
            var cell = new ButtonCell(this);
            // The lambda reads Clicked at tap time, so assigning Clicked after the cell is built
            // still takes effect.
            cell.Tapped += (s, e) => { Clicked?.Invoke(); };
            SetAccessoryType(cell);
            return cell;
        }
    }
}
