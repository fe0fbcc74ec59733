/*
 * String form entry for free text that holds the keyboard type, a title flag set by FormTextCell
 * for long labels, and a tap action; GetCell wires the FormTextCell's Tapped event to Clicked,
 * read at tap time.
 */
using Common.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class TextFormEntry : FormEntry<string>
    {
		public bool IsTitle;
		public Keyboard Keyboard = Keyboard.Text;
		public Action Clicked;
		public TextFormEntry() { }
        public TextFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
        }

        public override Cell GetCell() {
            var cell = new FormTextCell(this);
            cell.Tapped += (s, e) =>
            {
                Clicked?.Invoke();
            };
            SetAccessoryType(cell);
            return cell;
		}
    }
}
