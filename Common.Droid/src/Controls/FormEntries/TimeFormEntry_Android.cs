/*
 * Android view for a time-of-day form entry that shows the chosen time and edits it with the
 * platform TimePickerDialog in 24-hour mode. Tapping opens the dialog at the current value, or at
 * midnight when there is none. Setting a time stores a TimeSpan, and for optional entries a third
 * button clears the value to null. Model change events redraw the detail text, which shows either
 * the time or the placeholder.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
	public class TimeFormEntry_Android : LinearLayout, IFormViewEntry
    {
		private TimeFormEntry Entry;
		private TextView tvDetail;
		private TextView tvLabel;

		public TimeFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public TimeFormEntry_Android(Context context, TimeFormEntry entry)
			: base(context)
		{
			init();
			SetEntry(entry);
		}

		public TimeFormEntry_Android(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			init();
		}

		public TimeFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			// Give the main container a vertical orientation.
			this.Orientation = Orientation.Vertical;

			// Inflate the actual control view
			Inflate(this.Context, Resource.Layout.form_entry_time, this);
			tvDetail = this.FindViewById<TextView>(Resource.Id.tvDetail);
			tvLabel = this.FindViewById<TextView>(Resource.Id.tvLabel);

			this.Click += View_Clicked;
		}

		private void View_Clicked(object sender, EventArgs e)
		{
			// A null value starts the picker at 00:00.
			var val = Entry.Value ?? new TimeSpan();

			var dialog = new TimePickerDialog(this.Context, DialogTimeSet, val.Hours, val.Minutes, true);
			// Only optional entries get the clear button, so a required time cannot be set back to
			// null from this dialog.
			if (!Entry.IsRequired)
			{
			dialog.SetButton3(L.T("No time specified"),DialogNoDateSet);
			}
			dialog.Show();
		}

		private void DialogNoDateSet(object sender, EventArgs e)
		{
            Entry.Value = null;
		}

		private void DialogTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
		{
			// Seconds are always zero because the dialog picks only hours and minutes.
			Entry.Value = new TimeSpan(e.HourOfDay, e.Minute, 0);
			UpdateTime();
		}

		public void SetEntry(TimeFormEntry entry)
		{
			Entry = entry;
			tvLabel.Text = entry.Label;
			UpdateTime();
			Entry.ValueChanged += Entry_ValueChanged;
		}

		private void Entry_ValueChanged(object sender, TimeSpan? e)
		{
			UpdateTime();
		}

		private void UpdateTime()
		{
			if (tvDetail != null)
			{
				if (Entry.Value != null) {
					// Formats the time as two-digit hours and minutes with a colon, e.g. 9:05
					// shows as 09:05, and the fixed culture keeps this the same whatever the
					// device locale.
					tvDetail.Text = Entry.Value.Value.ToString(@"hh\:mm", new System.Globalization.CultureInfo("da-DK"));
                    tvDetail.SetTextColor(Android.Graphics.Color.Gray);
                } else {
					// With no value, the placeholder text is shown in the placeholder color
					// instead.
					tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                    tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
                }
				// The detail line is hidden when its text is blank, such as an empty placeholder.
				tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
		}
    }
}
