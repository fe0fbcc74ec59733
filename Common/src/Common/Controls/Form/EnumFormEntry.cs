/*
 * Turns the values of an enum type into pickable items and keeps the selected item in step with
 * the entry's nullable int value. The constructor builds Items in enum order with names passed
 * through L.T, indexes them by numeric value, and subscribes to ValueChanged so each value change
 * reselects the item and can fire SelectedItemChanged. GetCell renders the entry as a PickerCell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class EnumFormEntry : FormEntry<int?>
    {
        public Dictionary<int, EnumDataItem> ValueMapping;
        public List<EnumDataItem> Items = new List<EnumDataItem>();
        public Action<EnumDataItem> SelectedItemChanged;
        private EnumDataItem _SelectedItem;
        public EnumDataItem SelectedItem
        {
            get { return _SelectedItem; }
            // Resolves the selection from the current Value through ValueMapping, giving null when
            // Value is null or unmapped; the callback fires when the item changes, or whenever
            // ListenToPropertyChange is true.
            set {
                var oldItem = _SelectedItem;
                if (Value != null){
                    if (ValueMapping.ContainsKey((int)Value)){
                        _SelectedItem = ValueMapping[(int)Value];
                    }
                    else{
                        _SelectedItem = null;
                    }
                } else {
                    _SelectedItem = null;
                }
                if (ListenToPropertyChange || _SelectedItem != oldItem){
                    SelectedItemChanged?.Invoke(SelectedItem);
                }
            }
        }

        public EnumFormEntry(INotifyPropertyChanged bindingContext, string propertyName, Type enumClass, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
            foreach (var key in Enum.GetValues(enumClass))
            {
                // Index is the item's position in Items, so the third enum member gets Index 2.
                var item = new EnumDataItem
                {
                    DisplayValue = L.T(Enum.GetName(enumClass, key)),
                    Value = (int) key,
                    Index = Items.Count
                };
                Items.Add(item);
            }
            ValueMapping = Items.ToDictionary(x => x.Value, x => x);
            // Subscribed only after ValueMapping exists, since UpdateValue reads it; the base
            // constructor's Value assignment ran before this handler was attached, so Value is
            // assigned again to select the initial item.
            ValueChanged += (o, e) => UpdateValue(e);
            Value = GetBindingValue();
        }

        private void UpdateValue(int? e)
        {
            if (e != null && ValueMapping.ContainsKey((int)e)){
                SelectedItem = ValueMapping[(int) e];
            }
            else{
                SelectedItem = null;
            }
        }

        public override Cell GetCell()
        {
            var cell = new PickerCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }

    public class EnumDataItem
    {
        public string DisplayValue;
        public int Index;
        public int Value;

    }
}
