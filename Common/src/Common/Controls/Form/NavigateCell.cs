/*
 * The cell of a NavigateFormEntry: its label and, beside or under it, the value as Detail, or the
 * placeholder while there is none. A tap calls the entry's Clicked.
 */
using Xamarin.Forms;

namespace Common.Controls.Form
{
	public class NavigateCell : ViewCell
	{
		public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(NavigateCell), null,
			propertyChanged: (b, o, n) => ((NavigateCell)b).UpdateDetail());
		public string Detail
		{
			get { return (string)GetValue(DetailProperty); }
			set { SetValue(DetailProperty, value); }
		}

		readonly NavigateFormEntry Entry;
		readonly Label DetailLabel;

		public NavigateCell(NavigateFormEntry entry)
		{
			Entry = entry;
			DetailLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
			View = new StackLayout
			{
				Orientation = entry.Orientation == NavigateFormEntry.CellOrientation.Vertical ? StackOrientation.Vertical : StackOrientation.Horizontal,
				Padding = new Thickness(15, 10),
				Children =
				{
					new Label { Text = entry.Label, TextColor = entry.LabelColor, HorizontalOptions = LayoutOptions.StartAndExpand },
					DetailLabel
				}
			};
			Detail = entry.DisplayValue;
			UpdateDetail();
			Tapped += (s, e) => Entry.DispatchClicked();
		}

		void UpdateDetail()
		{
			if (DetailLabel == null)
				return;

			var empty = string.IsNullOrWhiteSpace(Detail);
			DetailLabel.Text = empty ? Entry.PlaceHolderWithRequiredText : Detail;
			DetailLabel.TextColor = empty ? FormEntry.PlaceHolderColor : Color.Gray;
		}
	}
}
