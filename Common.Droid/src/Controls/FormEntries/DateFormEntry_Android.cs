/*
 * Shows a labelled date that opens Android pickers when tapped and writes the chosen result back
 * into a DateFormEntry model. Tapping opens a date dialog seeded from the current value or from
 * now. If the model wants a time, confirming the date stores it with the existing or current hour
 * and minute, then opens a 24-hour time dialog that replaces those. The view subscribes to the
 * model's ValueChanged to redraw the detail text, so DisposeFormEntryView must be called to
 * unsubscribe when the view is discarded.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;

namespace Common.Droid.Controls.FormEntries
{
    public class DateFormEntry_Android : LinearLayout, IFormViewEntry
    {
        /// <summary>
        /// The model being edited; it is set by SetEntry, and every handler below reads it without
        /// a null check.
        /// </summary>
        DateFormEntry Entry;
        TextView tvDetail;
        TextView tvLabel;

        public DateFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public DateFormEntry_Android(Context context, DateFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public DateFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public DateFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        /// <summary>
        /// Inflates the date layout into this view and wires the tap handler; every constructor
        /// calls it, but only the constructor taking an entry also binds a model.
        /// </summary>
        void init()
        {
            this.Orientation = Orientation.Vertical;
            Inflate(this.Context, Resource.Layout.form_entry_date, this);
            tvDetail = this.FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = this.FindViewById<TextView>(Resource.Id.tvLabel);
            this.Click += View_Clicked;
        }
        
        void View_Clicked(object sender, EventArgs e)
        {
            ShowDateDialog();
        }

        void ShowDateDialog()
        {
            var dt = this.Entry.Value ?? DateTime.Now;
            var dialog = new DatePickerDialog(this.Context, DialogDateSet, dt.Year, dt.Month - 1, dt.Day); //month is one off
            // Picker limits are Unix milliseconds; the DateTime goes through DateTimeOffset, which
            // treats a value of unspecified kind as local time.
            if (Entry.MinimumDate.HasValue) dialog.DatePicker.MinDate = new DateTimeOffset(Entry.MinimumDate.Value).ToUnixTimeMilliseconds();
            if (Entry.MaximumDate.HasValue) dialog.DatePicker.MaxDate = new DateTimeOffset(Entry.MaximumDate.Value).ToUnixTimeMilliseconds();
            // Optional entries get a third button that clears the value to null.
            if (!Entry.IsRequired)
                dialog.SetButton3(L.T("No date"), DialogClearDate);
            dialog.Show();
        }
        void ShowTimeDialog()
        {
            var dt = this.Entry.Value ?? DateTime.Now;
            var dialog = new TimePickerDialog(this.Context, DialogTimeSet, dt.Hour, dt.Minute, true);
            dialog.Show();
        }

        void DialogClearDate(object sender, EventArgs e)
        {
            Entry.Value = null;
        }

        void DialogDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            if (Entry.ShowTime)
            {
                // Keeps the previous time of day when there was a value; for example, an old value
                // at 14:30 and a picked date of 3 May give 3 May 14:30, which the time dialog then
                // refines.
                Entry.Value = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, Entry.Value.HasValue ? Entry.Value.Value.Hour : DateTime.Now.Hour, Entry.Value.HasValue ? Entry.Value.Value.Minute : DateTime.Now.Minute, 0);
                ShowTimeDialog();
            }
            else
                Entry.Value = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, 0, 0, 0);
        }

        void DialogTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Reads Value without a null check because this dialog is only opened from
            // DialogDateSet, which has just stored a value.
            var dt = Entry.Value.Value;
            var newtime = new DateTime(dt.Year, dt.Month, dt.Day, e.HourOfDay, e.Minute, 0);
            Entry.Value = newtime;
        }

        public void SetEntry(DateFormEntry entry)
        {
            Entry = entry;
            tvLabel.Text = entry.Label;
            UpdateDate();
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void Entry_ValueChanged(object sender, DateTime? e)
        {
            UpdateDate();
        }

        /// <summary>
        /// Shows the formatted value in gray, or the placeholder in the placeholder colour when
        /// empty, and hides the detail line whenever the resulting text is blank.
        /// </summary>
        void UpdateDate()
        {
            if (this.tvDetail != null)
            {
                if (Entry.Value.HasValue)
                {
                    tvDetail.Text = CalbedexUtil.FormatDate(Entry.Value, Entry.ShowTime);
                    tvDetail.SetTextColor(Android.Graphics.Color.Gray);
                }
                else
                {
                    tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                    tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
                }
                tvDetail.Visibility = String.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Detaches from the model's ValueChanged so the model stops updating this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
