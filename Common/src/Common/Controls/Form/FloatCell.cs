/*
 * Numeric entry cell that edits a FloatFormEntry's nullable double. Typed text is filtered to
 * digits and one separator, rejected when it exceeds a positive MaxValue, then parsed and pushed
 * to the entry, while entry value changes flow back through InputValue into Text. The raw typed
 * text is kept so a trailing separator such as "3." survives the round trip.
 */
using Common.Utilities;
using System;
using System.Linq;
using Xamarin.Forms;
namespace Common.Controls.Form
{
	public class FloatCell : EntryCell
	{
		public FloatFormEntry Entry;
        public string InputValueAsText;
        private double? _InputValue;
        public double? InputValue
        {
            get { return _InputValue; }
            set
            {
                _InputValue = value;
                // Keeps the typed text only while it still parses to the new value, treating a
                // trailing separator as followed by "0", so "3." matches 3.0; otherwise Text falls
                // back to the number, or 0 when null.
                if (InputValueAsText != null && CalbedexUtil.ParseDouble(InputValueAsText.EndsWith(",") || InputValueAsText.EndsWith(".") ? InputValueAsText + "0" : InputValueAsText) != value)
                {
                    InputValueAsText = null;
                }
                Text= InputValueAsText ?? (InputValue??0).ToString() ?? "";

            }
        }
        public FloatCell(FloatFormEntry entry)
		{
			Entry = entry;
			Entry.ValueChanged += (o, e) => UpdateValue(e);
			InputValue = Entry.Value;
			Keyboard = Keyboard.Numeric;
			Label = Entry.Label;
			Placeholder = Entry.PlaceHolderWithRequiredText;
			PropertyChanged += TextChanged;
		}

		private void UpdateValue(double? e)
		{
			InputValue = e;
		}
		private void TextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == EntryCell.TextProperty.PropertyName)
			{
                string input = GetGoodString(Text);
                // A MaxValue of zero or less disables the limit; an over-limit input restores Text
                // from the entry's current value instead of storing it.
                if (!string.IsNullOrEmpty(input) && Entry.MaxValue > 0 &&  Entry.MaxValue < CalbedexUtil.ParseDouble(input))
                {
                    Text = Entry.TypedValue;
                    return;
                }
                InputValueAsText = input;
			    if (!input.EndsWith(",") && !input.EndsWith("."))
			    {
			        Entry.Value = CalbedexUtil.ParseDouble(input);
			    }
			    else
			    {
			        Entry.Value = CalbedexUtil.ParseDouble(input+ "0");
                }
			}
		}

        private string GetGoodString(string input)
        {
            // Keeps digits, '.' and ','; only the first separator survives, so "1.2,3" becomes
            // "1.23".
            var allowedChars = Enumerable.Range('0', 10).Concat(Enumerable.Range('.', 1)).Concat(Enumerable.Range(',', 1));
            var filtered = input.Where(c => allowedChars.Contains(c));
            bool containsADot = false;
            string newInput = "";
            foreach (var c in filtered)
            {
                if ((c == '.' || c == ',') && containsADot){
                    continue;
                }
                else if (c == '.' || c == ',')
                {
                    containsADot = true;
                }
                   newInput += c;
            }
            return newInput;
        }
    }
}
