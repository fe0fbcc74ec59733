/*
 * Edits the value of a BigIntegerFormEntry as numeric text, copying entry changes into the cell's
 * text and typed text back into Entry.TypedValue.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class BigIntegerCell : EntryCell
    {
        public BigIntegerFormEntry Entry;

        public string InputValue
        {
            get { return _InputValue; }
            set
            {
                _InputValue = value;
                // Each assignment also raises Text's change, which writes the same text back into
                // Entry.TypedValue.
                Text = InputValue ?? ""; // Prevent trying to set NULL
            }
        }

        private string _InputValue;

        public BigIntegerCell(BigIntegerFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += (o, e) => { UpdateValue(e); };
            InputValue = Entry.Value;
            Keyboard = Keyboard.Numeric;
            Label = Entry.Label;
            // The handler is attached last, so setting the initial value does not write it back to
            // the entry.
            PropertyChanged += TextChanged;
        }

        private void TextChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EntryCell.Text))
            {
                Entry.TypedValue = Text;
            }
        }

        private void UpdateValue(string e)
        {
            InputValue = e;
        }
    }
}
