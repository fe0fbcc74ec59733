/*
 * The cell of a NavigateMultiLineFormEntry: its label over the formatted value, on as many lines
 * as the value needs.
 */
using Common.Controls.Form.Entries;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class NavigateMultiLineCell : ViewCell
	{
		public NavigateMultiLineCell(NavigateMultiLineFormEntry entry)
		{
			var valueLabel = new Label { FormattedText = entry.Value };
			View = new StackLayout
			{
				Padding = new Thickness(15, 10),
				Children =
				{
					new Label { Text = entry.Label, IsVisible = !string.IsNullOrEmpty(entry.Label) },
					valueLabel
				}
			};
			entry.ValueChanged += (s, value) => valueLabel.FormattedText = value;
		}
	}
}
