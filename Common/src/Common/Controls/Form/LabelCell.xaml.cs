/*
 * Shows a LabelFormEntry's label and value in two XAML labels, and refreshes both on ValueChanged,
 * rereading the label from the entry each time.
 */
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public partial class LabelCell : ViewCell
	{
		public LabelFormEntry Entry;

		public LabelCell(LabelFormEntry entry)
		{
			InitializeComponent();

			Entry = entry;
			Entry.ValueChanged += (object s, string e) => { UpdateValues(e); };
			LabelText.Text = entry.Label;
			LabelValue.Text = entry.Value;
		}
		private void UpdateValues(string value)
		{
			LabelText.Text = Entry.Label;
			LabelValue.Text = value;
		}
	}
}
