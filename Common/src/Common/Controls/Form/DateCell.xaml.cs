/*
 * Shows a DateFormEntry as a label and formatted date text backed by a date picker. The
 * SelectedDate setter is the one place that refreshes the display. Picker changes go to the entry,
 * entry changes come back through ValueChanged, and tapping applies the date limits and opens the
 * picker.
 */
using System;
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateCell : ViewCell
    {
        DateFormEntry Entry;

        public DateCell(DateFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += UpdateDate;

            InitializeComponent();

            // This runs after InitializeComponent because the setter writes to the picker and the
            // DateValue label, and after Entry is assigned because it reads the entry's
            // placeholder and ShowTime.
            SelectedDate = Entry.Value;
            Label = Entry.Label;
            // The picker offers a clear button only when the entry is not required.
            MyDatePicker.IncludeClearButton = !Entry.IsRequired;
            MyDatePicker.ShowTime = Entry.ShowTime;
            MyDatePicker.DateChanged += DatePicker_DateSelected;

            Tapped += DateCell_Tapped;
        }

        private void DatePicker_DateSelected(object sender, DateTime? e)
        {
            Entry.Value = e;
        }

        private void UpdateDate(object sender, DateTime? e)
        {
            SelectedDate = e;
        }

        DateTime? _SelectedDate;

        public DateTime? SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                _SelectedDate = value;


                if (!SelectedDate.HasValue)
                {
                    // With no date, the picker is set to the current time so opening it starts
                    // from now. The text shows the placeholder, or NullValue when the placeholder
                    // is blank.
                    MyDatePicker.SetDate(DateTime.Now);
                    var label = Entry.PlaceHolderWithRequiredText;
                    DateValue.Text = string.IsNullOrWhiteSpace(label) ? NullValue : label;
                    DateValue.TextColor = FormEntry.PlaceHolderColor;
                }
                else
                {
                    MyDatePicker.SetDate(SelectedDate.Value);
                    DateValue.Text = CalbedexUtil.FormatDate(SelectedDate,Entry.ShowTime);
                    DateValue.TextColor = Color.Black;
                }
            }
        }

        public string Label
        {
            set { DateLabel.Text = value; }
        }

        string nullValue = "";

        public string NullValue
        {
            get { return nullValue; }
            set
            {
                nullValue = value;
                // The null text is applied only while no date is selected, so a shown date is left
                // untouched.
                if (!SelectedDate.HasValue)
                    DateValue.Text = string.IsNullOrWhiteSpace(Entry.PlaceHolderWithRequiredText) ? nullValue : Entry.PlaceHolderWithRequiredText;
            }
        }

        /// <summary>
        /// The limits are copied at tap time, so bounds changed on the entry after construction
        /// still apply. An unset bound leaves the picker's current limit as it is.
        /// </summary>
        private void DateCell_Tapped(object sender, EventArgs e)
        {
            // Opdater minimum- og maximumdato
            if(Entry.MinimumDate.HasValue)
                MyDatePicker.MinimumDate = Entry.MinimumDate.Value;
            if (Entry.MaximumDate.HasValue)
                MyDatePicker.MaximumDate = Entry.MaximumDate.Value;

            MyDatePicker.Focus();

        }
    }
}
