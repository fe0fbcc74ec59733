/*
 * A row of segments of which one is selected, drawn by the platform view. Setting SelectedOptionID
 * raises ValueChanged; unless IsDeselectable, no selection (null) is refused and the selection
 * stays. SelectedData is the text of the selected segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls
{
	public class SegmentedControl : View
	{
		public enum HeightSizeType
		{
			Medium = 32
		}

		public event EventHandler ValueChanged;

		public static readonly BindableProperty ChildrenProperty = BindableProperty.Create(nameof(Children), typeof(IList<SegmentedControlOption>), typeof(SegmentedControl), null);
		public IList<SegmentedControlOption> Children
		{
			get { return (IList<SegmentedControlOption>)GetValue(ChildrenProperty) ?? new List<SegmentedControlOption>(); }
			set { SetValue(ChildrenProperty, value); }
		}

		public static readonly BindableProperty SelectedOptionIDProperty = BindableProperty.Create(nameof(SelectedOptionID), typeof(string), typeof(SegmentedControl), null,
			propertyChanged: (b, o, n) => ((SegmentedControl)b).ValueChanged?.Invoke(b, EventArgs.Empty),
			coerceValue: (b, v) => v == null && !((SegmentedControl)b).IsDeselectable ? ((SegmentedControl)b).SelectedOptionID : v);
		public string SelectedOptionID
		{
			get { return (string)GetValue(SelectedOptionIDProperty); }
			set { SetValue(SelectedOptionIDProperty, value); }
		}

		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);
		public Color TintColor
		{
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		public bool IsDeselectable { get; set; }
		public bool ApportionsSegmentWidthsByContent { get; set; }
		public HeightSizeType HeightSize { get; set; } = HeightSizeType.Medium;

		public string SelectedData => Children.FirstOrDefault(x => string.Equals(x.ID, SelectedOptionID, StringComparison.OrdinalIgnoreCase))?.Text;

		/// <summary>The height of the control, in device-independent pixels.</summary>
		public double GetHeightSize()
		{
			return (double)HeightSize;
		}
	}
}
