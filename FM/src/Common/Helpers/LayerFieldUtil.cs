using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Controls.Tree;
using FM.Service;

namespace FM.Common.Helpers
{
    /// <summary>
    /// Reads and writes the value of a layer field in an object's layer data. A field that has not
    /// been set reads as its default value; enum and tree values keep the chosen value's MasterID
    /// beside its text.
    /// </summary>
    public static class LayerFieldUtil
    {
        const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        internal static LayerFieldInstanceMobile GetInstance(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            return layerData?.FirstOrDefault(x => x.LayerFieldMasterID == layerField.MasterID);
        }

        static LayerFieldInstanceMobile GetOrAddInstance(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            if (layerData == null)
                layerData = new List<LayerFieldInstanceMobile>();

            var instance = GetInstance(layerData, layerField);
            if (instance == null)
            {
                instance = new LayerFieldInstanceMobile { LayerFieldMasterID = layerField.MasterID };
                layerData.Add(instance);
            }
            return instance;
        }

        public static string GetLayerFieldStringValue(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            var instance = GetInstance(layerData, layerField);
            return instance != null ? instance.Value : layerField.DefaultValue;
        }

        public static bool GetLayerFieldBooleanValue(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            bool.TryParse(GetLayerFieldStringValue(layerData, layerField), out var value);
            return value;
        }

        public static DateTime? GetLayerFieldDateValue(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            if (DateTime.TryParse(GetLayerFieldStringValue(layerData, layerField), CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
                return value;
            return null;
        }

        /// <summary>The MasterID of the chosen enum or tree value, 0 when none is chosen.</summary>
        public static int GetLayerFieldEnumValue(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            return GetInstance(layerData, layerField)?.LayerFieldValueMasterID ?? 0;
        }

        public static void SetLayerFieldStringValue(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField, string value)
        {
            GetOrAddInstance(ref layerData, layerField).Value = value;
        }

        public static void SetLayerFieldBooleanValue(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField, bool value)
        {
            SetLayerFieldStringValue(ref layerData, layerField, value ? "true" : "false");
        }

        public static void SetLayerFieldDateValue(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField, DateTime value)
        {
            SetLayerFieldStringValue(ref layerData, layerField, value.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>Chooses the value; null clears the field.</summary>
        public static void SetLayerFieldEnumValue(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField, LayerFieldValueMobile value)
        {
            if (value == null)
            {
                ClearLayerFieldValue(layerData, layerField);
                return;
            }
            var instance = GetOrAddInstance(ref layerData, layerField);
            instance.Value = value.Value;
            instance.LayerFieldValueMasterID = value.MasterID;
        }

        /// <summary>Chooses the value with the MasterID anywhere in the tree; one not in the tree, such as -1, clears the field.</summary>
        public static void SetLayerFieldTreeValue(ref List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField, int valueMasterID)
        {
            SetLayerFieldEnumValue(ref layerData, layerField, FindValue(layerField.LayerFieldValues, valueMasterID));
        }

        static LayerFieldValueMobile FindValue(List<LayerFieldValueMobile> values, int masterID)
        {
            foreach (var value in values ?? new List<LayerFieldValueMobile>())
            {
                var found = value.MasterID == masterID ? value : FindValue(value.Children, masterID);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Empties the field, so that it no longer reads as its default value either.</summary>
        public static void ClearLayerFieldValue(List<LayerFieldInstanceMobile> layerData, LayerFieldMobile layerField)
        {
            if (layerData == null)
                return;
            var instance = GetOrAddInstance(ref layerData, layerField);
            instance.Value = null;
            instance.LayerFieldValueMasterID = null;
        }

        /// <summary>The field's values as a tree under an open root node, so the top values show; each node's ID is the value's MasterID.</summary>
        public static TreeNode GetHierarchicalTree(LayerFieldMobile layerField)
        {
            var root = new TreeNode { Title = layerField.Name, IsExpanded = true };
            AddNodes(root, layerField.LayerFieldValues);
            return root;
        }

        static void AddNodes(TreeNode parent, List<LayerFieldValueMobile> values)
        {
            foreach (var value in values ?? new List<LayerFieldValueMobile>())
            {
                var node = new TreeNode { ID = value.MasterID, Title = value.Value, IsSelectable = true };
                parent.AddChild(node);
                AddNodes(node, value.Children);
            }
        }
    }
}
