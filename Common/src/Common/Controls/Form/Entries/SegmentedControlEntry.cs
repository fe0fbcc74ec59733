/*
 * A form entry whose value holds segment options and the current selection, shown in a
 * SegmentedControlCell, with settings for width apportioning, deselection and height. Selections
 * are passed on through OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
    public class SegmentedControlEntry : FormEntry<SegmentedControlData>
    {
        public bool ApportionsSegmentWidthsByContent { get; set; } = true;
        public bool IsDeselectable { get; set; } = true;
        public SegmentedControl.HeightSizeType HeightSize { get; set; } = SegmentedControl.HeightSizeType.Medium;

        public Action<string> SelectionChanged;

        public SegmentedControlEntry(System.ComponentModel.INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = "") :
            base(bindingContext, propertyName, visiblePropertyName)
        {
        }

        public SegmentedControlEntry()
        {
        }

        public override Cell GetCell()
        {
            var cell = new SegmentedControlCell(this);

            SetAccessoryType(cell);

            return cell;
        }

        /// <summary>
        /// Forwards the selection to SelectionChanged; nothing happens when no handler is set.
        /// </summary>
        public void OnSelectionChanged(string selectionData)
        {
            SelectionChanged?.Invoke(selectionData);
        }
    }
    /// <summary>
    /// Items starts as an empty list rather than null; SelectedValue and SelectedData stay null
    /// until set.
    /// </summary>
    public class SegmentedControlData
    {
        public List<SegmentedControlOption> Items { get; set; } = new List<SegmentedControlOption>();

        public string SelectedValue { get; set; }
        public string SelectedData { get; set; }
    }
}
