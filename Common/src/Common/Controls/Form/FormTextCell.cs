/*
 * Entry cell for a TextFormEntry that mirrors text both ways: each Text change is written to the
 * entry's Value, and each entry ValueChanged sets InputValue and so Text, with null shown as
 * empty.
 */
using Common.DependencyServices;
using Common.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Common.Controls.Form
{
    public class FormTextCell : EntryCell
    {
        public TextFormEntry Entry;
		private string _InputValue;
		public string InputValue
		{ 
			get { return _InputValue; }
			set { _InputValue = value; Text = InputValue ?? ""; }
		}

		public FormTextCell(TextFormEntry entry)
		{
            Entry = entry;
            Entry.ValueChanged += (o, e) => UpdateValue(e);
            InputValue = Entry.Value;
            Label = Entry.Label;
            Placeholder = Entry.Placeholder;
			// Marks the entry as a title when its label at default size is wider than 70% of the
			// device width, for example over 252 units on a 360-wide screen; measuring errors are
			// reported and ignored.
			try {
				var fontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
				var width = DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width;
				if (DependencyServiceFactory.AppUtils.MeasureTextSize(entry.Label, fontSize).Width >    0.7 * width)
				{
					Entry.IsTitle = true;
				}
			} catch(Exception E) {
				CalbedexUtil.ReportError(E);
			}
            PropertyChanged += TextChanged;

		}
		private void TextChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == EntryCell.TextProperty.PropertyName)
			{
				Entry.Value = Text;
			}
		}

		private void UpdateValue(string e)
		{
			InputValue = e;
		}
    }
}
