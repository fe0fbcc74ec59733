/*
 * Nullable double form entry with a MaxValue limit (-1 by default) and detail text, rendered as a
 * FloatCell.
 */
using Common.Utilities;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class FloatFormEntry : FormEntry<double?>
	{
		public bool SelectAllOnFocus = false;
		public double MaxValue = -1d;
		public string Detail;
		public string TypedValue
		{
			get { return Value?.ToString(CultureInfo.InvariantCulture) ?? ""; }
			// Text uses the invariant culture; input that ParseDouble turns into null leaves Value
			// as it was, though the Value setter still runs and raises ValueChanged.
			set
			{
				var oldValue = Value;
				var newValue = CalbedexUtil.ParseDouble(value);
				Value = newValue != null ? newValue : oldValue;
			}
		}

		public FloatFormEntry() { }

		public FloatFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public override Cell GetCell()
		{
			var cell = new FloatCell(this);
			SetAccessoryType(cell);
			return cell;
		}
	}
}
