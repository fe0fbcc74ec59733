/*
 * Shows an IntegerFormEntry as a numeric entry cell and syncs both ways: the entry's ValueChanged
 * sets InputValue and Text, and each Text change writes the raw text to TypedValue.
 */
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class IntegerCell : EntryCell
	{
		public IntegerFormEntry Entry;

		private int? _InputValue;
		public int? InputValue
		{
			get { return _InputValue; }
			set
			{
				_InputValue = value;
				// A null value shows as an empty string.
				Text = InputValue?.ToString() ?? "";
			}
		}

		public IntegerCell(IntegerFormEntry entry)
		{
			Entry = entry;
			Entry.ValueChanged += (object o, int? e) => { UpdateValue(e); };
			InputValue = Entry.Value;
			Keyboard = Keyboard.Numeric;

			Label = Entry.Label;

			PropertyChanged += TextChanged;
		}
		private void TextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == EntryCell.TextProperty.PropertyName)
				Entry.TypedValue = Text;
		}
		private void UpdateValue(int? e)
		{
			InputValue = e;
		}
	}
}
