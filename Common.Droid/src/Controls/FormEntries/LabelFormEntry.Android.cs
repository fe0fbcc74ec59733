/*
 * Read-only Android view for a label form entry: a label line set once from Entry.Label and a
 * detail line that mirrors Entry.Value. SetEntry fills both lines and subscribes to ValueChanged,
 * so later values refresh the detail. DisposeFormEntryView removes that subscription.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using System;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Math = System.Math;
using AndroidResource = Android.Resource;
using Common.Controls.Form;

namespace Common.Droid.Controls.FormEntries
{
    public class LabelFormEntry_Android : LinearLayout, IFormViewEntry
	{
		LabelFormEntry Entry;
		TextView tvDetail;
        TextView tvLabel;
        public LabelFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public LabelFormEntry_Android(Context context, LabelFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public LabelFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public LabelFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Android.Widget.Orientation.Vertical;

            // Reuses the date entry layout, which supplies the tvLabel and tvDetail views looked
            // up below.
            var li = Inflate(Context, Resource.Layout.form_entry_date, this);
            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
        }

        public void SetEntry(LabelFormEntry entry)
		{
			Entry = entry;

            // The label is read only here, so later changes to it are not shown.
            tvLabel.Text = entry.Label;

			UpdateValue();


			Entry.ValueChanged += Entry_ValueChanged;
		}

		void Entry_ValueChanged(object sender, string e)
		{
			UpdateValue();
		}

		void UpdateValue()
		{
			// Skips the update when the inflated layout has no tvDetail.
			if (tvDetail != null)
			{
				tvDetail.Text = Entry.Value;
				// Blank or whitespace-only values hide the detail with Gone, so it takes no space.
				// For example, " " collapses the line.
				tvDetail.Visibility = string.IsNullOrWhiteSpace(Entry.Value) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
		}
	}
}
