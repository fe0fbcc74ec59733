/*
 * Supplies a string form entry whose table cell is an EditorCell built around this entry, with the
 * accessory type applied before the cell is returned.
 */
using System.ComponentModel;
using Common.DependencyServices;
using Common.Resources;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
    public class TextMultiLineFormEntry : FormEntry<string>
    {
        public bool ShowLabelAsTitleiOS;
        public int MinimumLines = 3;

        public TextMultiLineFormEntry()
        {

        }

        /// <summary>
        /// Passes the bound object, the bound property's name and an optional visibility property
        /// name straight to the base constructor.
        /// </summary>
        public TextMultiLineFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = "") : base(bindingContext, propertyName, visiblePropertyName)
        {

        }

        public override Cell GetCell()
        {
            var cell = new EditorCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }
}
