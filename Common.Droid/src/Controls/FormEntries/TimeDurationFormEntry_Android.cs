/*
 * Android view that shows a duration form entry as a label and a detail text and edits it through
 * a dialog with hour and minute pickers. Tapping the view opens the dialog seeded from the model;
 * OK writes the hours and the quarter-hour minutes back, and the model's change event refreshes
 * the detail text. Minutes move in steps of 15, so picker index i stands for i times 15 minutes.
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
	public class TimeDurationFormEntry_Android : LinearLayout, IFormViewEntry
    {
		private TimeDurationFormEntry Entry;
		private TextView tvDetail;
		private TextView tvLabel;

		private string[] MinuteValues = { "0", "15", "30", "45" };

		public TimeDurationFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public TimeDurationFormEntry_Android(Context context, TimeDurationFormEntry entry)
			: base(context)
		{
			init();
			SetEntry(entry);
		}

		public TimeDurationFormEntry_Android(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			init();
		}

		public TimeDurationFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) 
			: base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			// Give the main container a vertical orientation.
			this.Orientation = Orientation.Vertical;

			// Inflate the actual control view
			Inflate(this.Context, Resource.Layout.form_entry_time_duration, this);
			tvDetail = this.FindViewById<TextView>(Resource.Id.tvDetail);
			tvLabel = this.FindViewById<TextView>(Resource.Id.tvLabel);

			this.Click += View_Clicked;
		}


		public void SetEntry(TimeDurationFormEntry entry)
		{
			Entry = entry;
			tvLabel.Text = entry.Label;
			UpdateText();
			Entry.ValueChanged += Entry_ValueChanged;
		}

		private void Entry_ValueChanged(object sender, int? e)
		{
			UpdateText();
		}

		private void View_Clicked(object sender, EventArgs e)
		{
			// Inflating with a null root gives a standalone view to use as the dialog's content.
			var v = Inflate(Context, Resource.Layout.time_duration_dialog_layout, null);
			var hourPicker = v.FindViewById<TimeDurationPicker>(Resource.Id.hourPicker);
			var minutePicker = v.FindViewById<TimeDurationPicker>(Resource.Id.minutePicker);
			hourPicker.SetTimeScale(TimeScaleEnum.Hours);
			hourPicker.Value = Entry.Hours ?? 0;

			minutePicker.SetTimeScale(TimeScaleEnum.Minutes);
			// The division runs before the null fallback; e.g. 45 minutes gives index 3, 50 also
			// gives 3 because integer division drops the remainder, and null gives 0.
			minutePicker.Value = Entry.Minutes / 15  ?? 0;



			new Android.Support.V7.App.AlertDialog.Builder(Context, Resource.Style.AppCompatDialogStyle)
						.SetTitle(Entry.Label)
						.SetView(v)
 						.SetPositiveButton(Language.Translate("OK"), DialogClosed)
						.SetNegativeButton(Language.Translate("Cancel"), (o, ee) => { })
						.Show();
		}

		private void DialogClosed(object sender, DialogClickEventArgs e)
		{
			// The sender is the dialog, so the pickers are found in its view tree by the ids used
			// when it was built.
			var dialog = (Android.Support.V7.App.AlertDialog)sender;
			var hourPicker = dialog.FindViewById<NumberPicker>(Resource.Id.hourPicker);
			var minutePicker = dialog.FindViewById<NumberPicker>(Resource.Id.minutePicker);
			Entry.Hours = hourPicker.Value;
			// Multiplying the index by 15 turns the picker position back into minutes; e.g. index
			// 2 stores 30.
			Entry.Minutes = minutePicker.Value * 15;
		}

		private void UpdateText()
		{
			// The null check skips the update when the inflated layout has no detail view.
			if (tvDetail != null)
			{
				tvDetail.Text = Entry.DisplayValue;
				// A blank display value hides the detail line.
				tvDetail.Visibility = string.IsNullOrWhiteSpace(Entry.DisplayValue) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
		}
    }
}
