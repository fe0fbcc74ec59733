/*
 * Builds a Xamarin.Forms form section from layer field definitions and keeps the shared LayerData
 * list in step with what the user edits. GetFormSection picks an Add method by field type. Each
 * Add method reads the current value through LayerFieldUtil, writes it back when the field has a
 * default, builds an entry and subscribes a handler that stores later edits. Enum and tree fields
 * open a picker page through Navigation instead; the chosen or cleared value is stored and shown
 * on the entry after the page is popped. GetViewFormSection builds read-only labels for the same
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Controls.Tree;
using Common.Extensions;
using Common.Utilities;
using FM.Common.Views;
using FM.Service;
using Xamarin.Forms;

namespace FM.Common.Helpers
{
    public class LayerFieldFormViewHelper
    {
        /// <summary>
        /// Every handler reads and writes this list. The LayerFieldUtil setters take it by ref, so
        /// they may reassign this field itself.
        /// </summary>
        private List<LayerFieldInstanceMobile> LayerData;

        /// <summary>
        /// Used to push the enum and tree picker pages and to pop them once a choice is made.
        /// </summary>
        private INavigation Navigation;

        public LayerFieldFormViewHelper(List<LayerFieldInstanceMobile> layerData, INavigation navigation)
        {
            LayerData = layerData;
            Navigation = navigation;
        }

        public FormSection GetFormSection(IEnumerable<LayerFieldMobile> layerFields)
        {
            // GetViewFormSection gives its section the same UID and translated title.
            var section = new FormSection { UID = "LayerFields", Title = Language.Translate("Properties") };
            // A null list gives an empty but usable section.
            if (layerFields == null)
            {
                return section;
            }
            foreach (var layerField in layerFields)
            {
                if (layerField == null)
                {
                    continue;
                }
                // Field types with no case here, such as TYPE_HEADER, add no entry to the section.
                switch (layerField.LayerFieldType)
                {
                    case LayerFieldTypeEnum.TYPE_URL:
                        AddLayerFieldUrl(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_DATE:
                        AddLayerFieldDate(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_ENUM:
                        AddLayerFieldEnum(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_TREE:
                        AddLayerFieldTree(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_TEXT:
                        AddLayerFieldText(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_NOTES:
                        AddLayerFieldNote(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_INTEGER:
                        AddLayerFieldInteger(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_FLOAT:
                        AddLayerFieldFloat(layerField, section);
                        break;
                    case LayerFieldTypeEnum.TYPE_BOOLEAN:
                        AddLayerFieldBoolean(layerField, section);
                        break;
                }
            }
            return section;
        }

        public FormSection GetViewFormSection(IEnumerable<LayerFieldMobile> layerFields)
        {
            var section = new FormSection { UID = "LayerFields", Title = Language.Translate("Properties") };
            // Every field except headers becomes a label, whatever its type.
            foreach (var layerField in layerFields)
            {
                if(layerField.LayerFieldType == LayerFieldTypeEnum.TYPE_HEADER) continue;
                AddLayerfieldView(layerField, section);
            }
            return section;
        }

        private void AddLayerfieldView(LayerFieldMobile layerField, FormSection section)
        {
            // When the field has a default, the value just read is stored again; DefaultValue
            // itself is not copied in here. The same read-then-store step opens most of the Add
            // methods below.
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new LabelFormEntry()
            {
                Value = value,
                Label = layerField.Name,
                UID = $"LayerField_{layerField.MasterID}"
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldUrl(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new TextFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                Value = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
                Placeholder = layerField.UnitName,
                Keyboard = Keyboard.Url
            };
            // Each change writes the new text into LayerData right away, so there is no separate
            // save step for this field.
            entry.ValueChanged += (o, text) =>
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, text);
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldBoolean(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldBooleanValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldBooleanValue(ref LayerData, layerField, value);
            }
            var entry = new BoolFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                Value = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
            };
            // The Detail line shows the entry's RequiredText.
            entry.Detail = entry.RequiredText;
            entry.ValueChanged += (o, boolValue) =>
            {
                LayerFieldUtil.SetLayerFieldBooleanValue(ref LayerData, layerField, boolValue);
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldDate(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldDateValue(LayerData, layerField);
            // The date setter takes a non-null DateTime, so the write-back happens only when a
            // date was actually read.
            if (!string.IsNullOrEmpty(layerField.DefaultValue) && value.HasValue)
            {
                LayerFieldUtil.SetLayerFieldDateValue(ref LayerData, layerField, value.Value);
            }
            var entry = new DateFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                Value = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
            };
            entry.ValueChanged += (o, dateValue) =>
            {
                // A cleared picker gives null, and the stored instance is then cleared instead of
                // being set.
                if (dateValue.HasValue)
                {
                    LayerFieldUtil.SetLayerFieldDateValue(ref LayerData, layerField, dateValue.Value);
                }
                else
                {
                    LayerFieldUtil.ClearLayerFieldValue(LayerData, layerField);
                }
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldEnum(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            // The default is applied only when no instance exists yet, so a choice already stored
            // is never overwritten.
            if (!string.IsNullOrEmpty(layerField.DefaultValue) && LayerFieldUtil.GetInstance(LayerData, layerField) == null)
            {
                // DefaultValue is parsed as a value MasterID. For example, "7" picks the value
                // whose MasterID is 7. If nothing matches, null is stored and the entry shows no
                // value. A non-numeric default makes int.Parse throw.
                var defaultValue = layerField.LayerFieldValues.FirstOrDefault(l => l.MasterID == int.Parse(layerField.DefaultValue));
                LayerFieldUtil.SetLayerFieldEnumValue(ref LayerData, layerField, defaultValue);
                value = defaultValue?.Value;
            }
            var entry = new NavigateFormEntry(layerField.Name, value)
            {
                UID = $"LayerField_{layerField.MasterID}",
                Orientation = NavigateFormEntry.CellOrientation.Horizontal,
                IsRequired = layerField.IsObligatory,
            };
            // The lambda captures this row's entry and field, so the picker callbacks update the
            // right row.
            entry.Clicked = () => Enum_Tapped(entry, layerField);
            section.Children.Add(entry);
        }

        /// <summary>
        /// Both handlers are attached before the page is pushed, so a selection made on the page
        /// always reaches this helper.
        /// </summary>
        private async void Enum_Tapped(NavigateFormEntry entry, LayerFieldMobile layerField)
        {
            // The MasterID of the current value is handed to the page as its initial selection.
            var layerFieldValueMasterID = LayerFieldUtil.GetLayerFieldEnumValue(LayerData, layerField);
            var editPage = new EditLayerFieldEnumPage(layerField, layerFieldValueMasterID);
            editPage.ItemSelected += (o, e) =>
            {
                Enum_ItemSelected(entry, layerField, e);
            };
            editPage.ItemDeselected += (o, e) =>
            {
                Enum_ItemDeselected(entry, layerField);
            };
            await Navigation.PushAsyncFixed(editPage);
        }

        private void Enum_ItemSelected(NavigateFormEntry entry, LayerFieldMobile layerField, LayerFieldValueMobile selectedValue)
        {
            // The pop is not awaited, so LayerData and the entry are updated while the page is
            // still being removed.
            Navigation.PopAsyncFixed();
            LayerFieldUtil.SetLayerFieldEnumValue(ref LayerData, layerField, selectedValue);
            // The display text is read back from LayerData rather than taken from selectedValue,
            // so the entry shows exactly what was stored.
            var layerFieldValue = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            entry.Value = layerFieldValue;
        }

        private void Enum_ItemDeselected(NavigateFormEntry entry, LayerFieldMobile layerField)
        {
            Navigation.PopAsyncFixed();
            // A deselection stores null and shows an empty string.
            LayerFieldUtil.SetLayerFieldEnumValue(ref LayerData, layerField, null);
            var layerFieldValue = "";
            entry.Value = layerFieldValue;
        }

        private void AddLayerFieldTree(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue) && LayerFieldUtil.GetInstance(LayerData, layerField) == null)
            {
                // Tree values are nested, so the default is looked up recursively at any depth.
                // Nothing is stored if it is not found.
                var defaultValueMasterID = int.Parse(layerField.DefaultValue);
                var defaultValues = new List<LayerFieldValueMobile>();
                var defaultValue = GetDefaultValueRec(layerField.LayerFieldValues, defaultValueMasterID, defaultValues).FirstOrDefault();
                if (defaultValue != null)
                {
                    LayerFieldUtil.SetLayerFieldTreeValue(ref LayerData, layerField, defaultValue.MasterID);
                    value = defaultValue.Value;
                }
            }
            var entry = new NavigateFormEntry(layerField.Name, value)
            {
                UID = $"LayerField_{layerField.MasterID}",
                Orientation = NavigateFormEntry.CellOrientation.Horizontal,
                IsRequired = layerField.IsObligatory
            };
            entry.Clicked = () => Tree_Tapped(entry, layerField);
            section.Children.Add(entry);
        }

        /// <summary>
        /// Depth-first search in pre-order. The break ends only the loop of the level where the
        /// match was found, so outer levels go on searching later siblings and may add more
        /// matches. Callers take the first entry, which is the match found earliest in pre-order.
        /// </summary>
        private List<LayerFieldValueMobile> GetDefaultValueRec(List<LayerFieldValueMobile> layerFieldValues, int defaultValueMasterID, List<LayerFieldValueMobile> defaultValues)
        {
            foreach (var layerFieldValue in layerFieldValues)
            {
                if (layerFieldValue.MasterID == defaultValueMasterID)
                {
                    defaultValues.Add(layerFieldValue);
                    break;
                }
                GetDefaultValueRec(layerFieldValue.Children, defaultValueMasterID, defaultValues);
            }
            return defaultValues;
        }

        /// <summary>
        /// These hold the row of the tree picker opened most recently. Each tap overwrites them, so
        /// the tree handlers always act on the last tapped row.
        /// </summary>
        private NavigateFormEntry _entry;
        private LayerFieldMobile _layerfield;

        private void Tree_Tapped(NavigateFormEntry entry, LayerFieldMobile layerField)
        {
            _entry = entry;
            _layerfield = layerField;
            // The current tree selection is read with the enum getter and passed to the page as
            // its preselected item.
            var layerFieldValueMasterID = LayerFieldUtil.GetLayerFieldEnumValue(LayerData, layerField);

            // The flat field definition is turned into the node hierarchy that the picker
            // displays.
            var editPage = new SelectTreeItemPage(layerField.Name, LayerFieldUtil.GetHierarchicalTree(layerField), layerFieldValueMasterID);
            editPage.ItemSelected += TreeItemSelected;
            editPage.ClearItem += TreeItemCleared;
            // Unlike Enum_Tapped, the push is not awaited.
            Navigation.PushAsyncFixed(editPage);
        }

        /// <summary>
        /// Only ItemSelected is unsubscribed here; the ClearItem handler stays attached to the
        /// page.
        /// </summary>
        private void TreeItemCleared(object sender, EventArgs e)
        {
            ((SelectTreeItemPage)sender).ItemSelected -= TreeItemSelected;
            Navigation.PopAsyncFixed();
            // A clear is stored as the tree value -1, and the entry shows no text.
            LayerFieldUtil.SetLayerFieldTreeValue(ref LayerData, _layerfield, -1);
            _entry.Value = null;
        }

        private void TreeItemSelected(object sender, TreeNode e)
        {
            ((SelectTreeItemPage)sender).ItemSelected -= TreeItemSelected;
            Navigation.PopAsyncFixed();
            // Hands off to the overload with the row saved at tap time, because the event carries
            // only the node.
            TreeItemSelected(_entry, _layerfield, e);
        }
        
        private void TreeItemSelected(NavigateFormEntry entry, LayerFieldMobile layerField, TreeNode selectedNode)
        {
            // The node ID is stored as the tree value, and the display text is read back from
            // LayerData.
            LayerFieldUtil.SetLayerFieldTreeValue(ref LayerData, layerField, selectedNode.ID);
            var layerFieldValue = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            entry.Value = layerFieldValue;
        }

        private void AddLayerFieldText(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new TextFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                Value = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
                Placeholder = layerField.Name,

            };
            entry.ValueChanged += (o, text) =>
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, text);
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldNote(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new TextMultiLineFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                Value = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
                Placeholder = layerField.Name,
                MinimumLines = 1
            };
            entry.ValueChanged += (o, text) =>
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, text);
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldInteger(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new IntegerFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                TypedValue = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
                Placeholder = layerField.UnitName,
            };
            // The event argument is ignored. The entry's TypedValue string is stored instead, so
            // LayerData keeps the number as text.
            entry.ValueChanged += (o, intValue) =>
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, entry.TypedValue);
            };
            section.Children.Add(entry);
        }

        private void AddLayerFieldFloat(LayerFieldMobile layerField, FormSection section)
        {
            var value = LayerFieldUtil.GetLayerFieldStringValue(LayerData, layerField);
            if (!string.IsNullOrEmpty(layerField.DefaultValue))
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, value);
            }
            var entry = new FloatFormEntry()
            {
                UID = $"LayerField_{layerField.MasterID}",
                TypedValue = value,
                Label = layerField.Name,
                IsRequired = layerField.IsObligatory,
                Placeholder = layerField.UnitName,
            };
            // As with integers, the text in TypedValue is stored and the event argument is not
            // used.
            entry.ValueChanged += (o, intValue) =>
            {
                LayerFieldUtil.SetLayerFieldStringValue(ref LayerData, layerField, entry.TypedValue);
            };
            section.Children.Add(entry);
        }

    }
}
