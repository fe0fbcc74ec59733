/*
 * Binds an EnumFormEntry to a picker inside a table cell. The constructor fills ItemPicker with
 * each item's DisplayValue and registers UpdateValue as the entry's SelectedItemChanged callback.
 * Tapping the cell focuses the picker. Picker changes and entry-side changes both go through the
 * SelectedItem setter, which keeps Entry.Value, the picker index, the shown text and the isNull
 * flag in step.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public partial class PickerCell : ViewCell
    {
        private EnumFormEntry Entry;
        /// <summary>
        /// Stays true until a non-null item is assigned, so the NullValue setter only overwrites
        /// the shown text while nothing is selected.
        /// </summary>
        private bool isNull = true;
        private string nullValue = "";

        public bool HasLabel
        {
            set
            {
                // Only false has an effect: it collapses the second column and its spacing, and
                // setting true later does not restore them.
                if (!value)
                {
                    PickerGrid.ColumnDefinitions[1].Width = 0;
                    PickerGrid.ColumnSpacing = 0;
                }
            }
        }

        public string NullValue
        {
            get
            {
                return nullValue;
            }
            set
            {
                nullValue = value;
                if (isNull)
                {
                    PickerValue.Text = nullValue;
                }
            }
        }

        public EnumDataItem SelectedItem
        {
            set
            {
                if(value == null)
                {
                    Entry.Value = null;
                    PickerValue.Text = NullValue;
                    isNull = true;
                    return;
                }
                Entry.Value = value.Value;
                ItemPicker.SelectedIndex = value.Index;
                PickerValue.Text = value.DisplayValue;
                isNull = false;
            }
        }

        public string Label
        {
            set
            {
                PickerLabel.Text = value;
            }
        }

        public PickerCell(EnumFormEntry entry)
        {
            Entry = entry;
            // Plain assignment replaces any callback already on the entry.
            Entry.SelectedItemChanged = UpdateValue;
            InitializeComponent();
            Label = Entry.Label;
            foreach (EnumDataItem item in Entry.Items)
            {
                ItemPicker.Items.Add(item.DisplayValue);
            }
            ItemPicker.SelectedIndexChanged += ItemPicker_SelectedIndexChanged;
            this.Tapped += PickerCell_Tapped;
            // Applies the entry's starting selection; a null item shows NullValue text.
            SelectedItem = Entry.SelectedItem;
        }

        private void UpdateValue(EnumDataItem e)
        {
            SelectedItem = e;
        }

        private void PickerCell_Tapped(object sender, EventArgs e)
        {
            ItemPicker.Focus();
        }

        private void ItemPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker position indexes Entry.Items directly, so it relies on the picker items
            // having been added in Entry.Items order; choosing row 2 yields Entry.Items[2].
            EnumDataItem item = Entry.Items[ItemPicker.SelectedIndex];
            SelectedItem = item;
        }
    }
}
