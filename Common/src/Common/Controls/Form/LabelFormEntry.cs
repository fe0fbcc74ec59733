/*
 * String form entry with no state beyond FormEntry; GetCell renders it as a LabelCell and applies
 * the accessory type.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class LabelFormEntry : FormEntry<string>
    {
        public LabelFormEntry() { }
        public LabelFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
        }

        public override Cell GetCell()
        {
            var cell = new LabelCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }
}
