/*
 * Two numeric entries: a nullable int entry parsed with the invariant culture, and a string-backed
 * entry for integers of any length checked by IsInteger. Both take text through TypedValue, where
 * blank input clears the value and other invalid input keeps the previous one, and each renders
 * through its own cell.
 */
using Common.Utilities;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class IntegerFormEntry : FormEntry<int?>
    {
	    public bool SelectAllOnFocus = false;
		public string Detail;
		public string TypedValue
        {
            
            get { return Value?.ToString() ?? ""; }
            set
            {
                int result;
                var oldValue = Value;
                // Integer style allows surrounding whitespace and a leading sign, so " -12 "
                // becomes -12, while "1.5" or a number beyond Int32 range fails and falls through.
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)){
                    Value = result;
                }
                else {
                    Value = string.IsNullOrWhiteSpace(value)? null : oldValue;
                }
            }
        }
		public IntegerFormEntry() { }

		public IntegerFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
		{
		}


        public override Cell GetCell()
        {
            var cell = new IntegerCell(this);
            SetAccessoryType(cell);
            return cell;
		}
    }

    public class BigIntegerFormEntry : FormEntry<string>
    {
        public bool SelectAllOnFocus = false;
        public string Detail;
        public string TypedValue
        {

            get { return Value; }
            set
            {
                // Same rule as the int entry, but the digits stay a string, so a value accepted by
                // IsInteger is stored exactly as typed.
                var oldValue = Value;
                if (CalbedexUtil.IsInteger(value))
                {
                    Value = value;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    Value = null;
                }
                else
                {
                    Value = oldValue;
                }
            }
        }
        public BigIntegerFormEntry() { }

        public BigIntegerFormEntry(INotifyPropertyChanged bindingContext, string propertyName, string visiblePropertyName = null) : base(bindingContext, propertyName, visiblePropertyName)
        {
        }


        public override Cell GetCell()
        {
            var cell = new BigIntegerCell(this);
            SetAccessoryType(cell);
            return cell;
        }
    }
}
