/*
 * Nullable date form entry whose optional minimum and maximum dates and ShowTime flag are public
 * fields for the DateCell it builds; GetCell creates that cell and applies the accessory type.
 */
using Common.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;
namespace Common.Controls.Form
{
    public class DateFormEntry : FormEntry<DateTime?>
    {
        public DateTime? MinimumDate;
        public DateTime? MaximumDate;
        public bool ShowTime;
        public DateFormEntry() { }
        public DateFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
            
        }
        
        public override Cell GetCell()
        {
            var cell = new DateCell(this);
            SetAccessoryType(cell);
            return cell;
        }

    }
}
