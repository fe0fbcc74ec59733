/*
 * Boolean form entry that carries optional detail text and an image, given either by name or as
 * raw bytes, and renders as a BoolCell with the entry's accessory type applied.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class BoolFormEntry : FormEntry<bool>
    {
		public string Detail;
		public string Image;
		public byte[] ImageBytes;
		public BoolFormEntry() { }

        public BoolFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
        }
        
        public override Cell GetCell()
        {
            var cell = new BoolCell(this);
            SetAccessoryType(cell);
            return cell;
        }

    }
}
