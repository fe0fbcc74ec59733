/*
 * Shows a form entry's optional time of day in a cell, with a hidden picker that opens when the
 * cell is tapped. The constructor subscribes to the entry's ValueChanged and seeds the display
 * from Entry.Value. A tap copies the entry's time, or the current time, into the picker and
 * focuses it. A change of the picker's time is copied into the entry and into SelectedTime, whose
 * setter only rewrites the value label's text and colour.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCell : ViewCell
    {
        TimeFormEntry Entry;

        private TimeSpan? _SelectedTime = null;

        public TimeSpan? SelectedTime
        {
            get { return _SelectedTime; }
            set
            {
                _SelectedTime = value;
                // An empty time shows the entry's placeholder, or NullValue when that placeholder
                // is blank, in the placeholder colour.
                if (_SelectedTime.HasValue == false)
                {
                    var placeholder = Entry.PlaceHolderWithRequiredText;
                    TimeValue.Text = string.IsNullOrWhiteSpace(placeholder) ? NullValue : placeholder;
                    TimeValue.TextColor = FormEntry.PlaceHolderColor;
                    return;
                }
                // TimeSpan "hh" is the two-digit hour component, so 9 h 5 min shows as "09:05".
                TimeValue.Text = _SelectedTime.Value.ToString("hh\\:mm", System.Globalization.CultureInfo.CreateSpecificCulture("da-DK"));
                TimeValue.TextColor = Color.Black;
            }
        }

        public string Label
        {
            set
            {
                TimeLabel.Text = value;
            }
        }

        private string nullValue = "";
        public string NullValue
        {
            get => nullValue;
            set
            {
                nullValue = value;
                if (!SelectedTime.HasValue)
                {
                    SelectedTime = SelectedTime;
                }
            }
        }

        public TimeCell(TimeFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += UpdateTime;

            InitializeComponent();

            // Must run after InitializeComponent, because the setter writes to TimeValue, and
            // after Entry is assigned, because it reads the placeholder from Entry.
            SelectedTime = Entry.Value;
            Label = Entry.Label;

            MyTimePicker.PropertyChanged += UpdateTime;
            Tapped += TimeCell_Tapped;
        }

        private void UpdateTime(object sender, TimeSpan? e)
        {
            SelectedTime = e;
        }

        /// <summary>
        /// PropertyChanged fires for every picker property, so only changes of the time are used.
        /// </summary>
        private void UpdateTime(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != TimePicker.TimeProperty.PropertyName)
                return;
            Entry.Value = MyTimePicker.Time;
            SelectedTime = MyTimePicker.Time;
        }

        void TimeCell_Tapped(object sender, EventArgs e)
        {
            MyTimePicker.PropertyChanged -= UpdateTime;
            MyTimePicker.Time = Entry.Value.HasValue ? Entry.Value.Value : DateTime.Now.TimeOfDay;
            MyTimePicker.PropertyChanged += UpdateTime;
            MyTimePicker.Focus();
        }
    }
}
