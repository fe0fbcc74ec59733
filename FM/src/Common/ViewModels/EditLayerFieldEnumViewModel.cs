/*
 * Builds the pick list for one layer field's values, which the searchable base view model then
 * filters and sorts. Enum fields give one entry per value, while tree fields are flattened
 * depth-first so each node is followed by its descendants, and each name carries its ancestors'
 * values as a prefix. Every entry whose MasterID equals the given selected value is marked
 * checked, and any other field type gives an empty list. A "None" item is set as the deselectable
 * entry.
 */
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using FM.Service;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FM.Common.ViewModels
{
    public class EditLayerFieldEnumViewModel : ViewModelSearchable<LayerFieldEnumItem>
    {
        private LayerFieldMobile layerField;

        public EditLayerFieldEnumViewModel(LayerFieldMobile layerField, int selectedValue)
        {
            this.layerField = layerField;
            this.PageTitle = layerField.Name;

            this.DeselectableItem = new LayerFieldEnumItem() { Name = "None".T() };
            this.Items = new ObservableCollection<LayerFieldEnumItem>(GetLayerFieldValues(layerField, selectedValue));
        }

        private IEnumerable<LayerFieldEnumItem> GetLayerFieldValues(LayerFieldMobile layerField, int selectedValue) {
            if (layerField.LayerFieldType == LayerFieldTypeEnum.TYPE_ENUM)
            {
                // Checked is decided per value, so each value with a matching MasterID is marked,
                // not just the first one.
                return layerField.LayerFieldValues.Select(x => LayerFieldEnumItem.FromLayerFieldValueMobile(x, x.MasterID == selectedValue));
            }
            else if (layerField.LayerFieldType == LayerFieldTypeEnum.TYPE_TREE)
            {
                var items = new List<LayerFieldEnumItem>();
                GetTreeLayerFieldValues(items, layerField.LayerFieldValues, selectedValue);
                return items;
            }
            else
            {
                return new List<LayerFieldEnumItem>();
            }
        }

        /// <summary>
        /// For a root "A" with child "B" whose child is "C", the output names are "A", "A - B", "A
        /// - B - C", each parent added before its children.
        /// </summary>
        private void GetTreeLayerFieldValues(
            List<LayerFieldEnumItem> output,
            List<LayerFieldValueMobile> input,
            int selectedValue,
            string prefix = ""
        ) {
            foreach (var value in input) {
                var item = LayerFieldEnumItem.FromLayerFieldValueMobile(value, value.MasterID == selectedValue);
                item.Name = prefix + item.Name;
                output.Add(item);

                // The prefix grows by this node's raw Value and a " - " separator, so descendants
                // show their full ancestor path.
                GetTreeLayerFieldValues(output, value.Children, selectedValue, prefix + value.Value + " - ");
            }
        }

        protected override bool IncludeItem(string searchString, LayerFieldEnumItem item)
        {
            // Because tree names include their ancestor prefix, searching for a parent's value
            // also matches all of its descendants.
            return CalbedexUtil.ContainsWords(searchString, item.Name, item.Detail);
        }

        protected override string GetOrderByString(LayerFieldEnumItem item)
        {
            return item.Name;
        }
    }

    public class LayerFieldEnumItem
    {
        public string Name { get; set; }
        public string Detail { get; set; }

        public LayerFieldValueMobile LayerFieldValue { get; set; }

        public bool Checked { get; set; }
        public global::Common.Extensions.AccessoryType Accessory
        {
            // Recomputed from Checked on every read, so it follows any later change to Checked.
            get { return Checked ? global::Common.Extensions.AccessoryType.Checkmark : global::Common.Extensions.AccessoryType.None; }
        }

        static public LayerFieldEnumItem FromLayerFieldValueMobile(LayerFieldValueMobile value, bool @checked)
        {
            return new LayerFieldEnumItem
            {
                Name = value.Value,
                Detail = Truncate(value.Description, 100),
                LayerFieldValue = value,
                Checked = @checked
            };
        }

        static private string Truncate(string s, int maxLength = 100) {
            // A null description is returned as null through the null-conditional check. A
            // 150-character description becomes its first 100 characters plus "...", and one of
            // exactly 100 is left unchanged.
            if (s?.Length > maxLength) return s.Substring(0, maxLength) + "...";
            return s;
        }
    }
}
