/*
 * Row that shows a label and a string value and runs an action when tapped. On iOS and Android it
 * renders as NavigateCell, elsewhere as a standard TextCell whose command, when Clicked is set,
 * runs DispatchClicked; either way the detail is bound to the source property when one is given.
 * Every constructor defaults the accessory to a disclosure indicator.
 */
using Common.Extensions;
using Common.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class NavigateFormEntry : FormEntry<string>
    {
        public Action Clicked, DetailClicked;
        public enum CellOrientation { Horizontal = 1, Vertical = 2, Right = 3 }
        public string Image;
        public byte[] ImageBytes;
        public CellOrientation Orientation = CellOrientation.Horizontal;
        public Color ImageTintColor = Color.Transparent;
        public Color LabelColor = Color.Black;


        public NavigateFormEntry() {
            CellAccessory = AccessoryType.DisclosureIndicator;
        }
        public NavigateFormEntry(string label, string value)
        {
            this.Label = label;
            Value = value;
            CellAccessory = AccessoryType.DisclosureIndicator;
        }

        public NavigateFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
            CellAccessory = AccessoryType.DisclosureIndicator;
        }
        public string DisplayValue {
            get
            {
                return string.IsNullOrWhiteSpace(Value) ? "" : Value;
            }
        }

        public override Cell GetCell()
        {
            Cell cell;
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android){
                var navCell = new NavigateCell(this);
                AddBinding(navCell, NavigateCell.DetailProperty);
                cell = navCell;
            }
            else
            {
                var textCell = new TextCell {
                   Text = Label,
                   Detail = Value,
                   Command = Clicked == null ? null : new ClickCommand((Action)DispatchClicked)
                };
                AddBinding(textCell, TextCell.DetailProperty);
                cell = textCell;
            }
            SetAccessoryType(cell);
            return cell;
        }  

        /// <summary>
        /// Static, so the click window is shared across all instances.
        /// </summary>
        private static DateTime lastHandledClick = DateTime.MinValue;

        public void DispatchClicked()
        {
            // Ignores taps within 250 ms of the last handled one; MaxValue makes the difference
            // negative while the handler runs, so a second tap during a long action is dropped,
            // and finally restores the timestamp even if Clicked throws.
            if ((DateTime.Now - lastHandledClick).TotalMilliseconds > 250)
            {
                lastHandledClick = DateTime.MaxValue;
                try{
                    Clicked?.Invoke();
                } finally{
                    lastHandledClick = DateTime.Now;
                }
            }
        }

    }
}
