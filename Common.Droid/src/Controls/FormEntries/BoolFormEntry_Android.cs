/*
 * Shows a BoolFormEntry as a row with an optional icon, a label, an optional detail line and a
 * switch, and keeps the switch and the entry's Value in step both ways. A tap anywhere on the row
 * flips the switch. The switch's change handler then writes to the entry, and the entry's
 * ValueChanged handler writes back to the switch; each writes only when the values differ, which
 * keeps the two handlers from looping. The switch is set from the entry before either handler is
 * attached, so binding does not write back, and DisposeFormEntryView removes the entry's hold on
 * this view.
 */
using Android.Content;
using Android.Widget;
using Common.Controls.Form;
using Android.Util;
using System;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    public class BoolFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private ImageView ivIcon;
        private TextView tvLabel;
        private TextView tvSummary;
        private BoolFormEntry Entry;
        private Switch swSwitch;

        public BoolFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public BoolFormEntry_Android(Context context, BoolFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public BoolFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public BoolFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }


        private void init()
        {
            this.Orientation = Android.Widget.Orientation.Vertical;
            Inflate(base.Context, Resource.Layout.form_entry_bool, this);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            tvSummary = FindViewById<TextView>(Resource.Id.tvSummary);
            swSwitch = FindViewById<Switch>(Resource.Id.swSwitch);
            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);

            // The click handler sits on the whole row; the switch's own CheckedChange then carries
            // the new state on to the entry.
            Click += View_Clicked;
        }

        private void CheckedChanged(object sender, Switch.CheckedChangeEventArgs e)
        {
            if (swSwitch.Checked != Entry.Value)
                Entry.Value = swSwitch.Checked;
        }

        void View_Clicked(object sender, EventArgs e)
        {
            swSwitch.Checked = !swSwitch.Checked;
        }

        public void SetEntry(BoolFormEntry entry)
        {
            Entry = entry;
            swSwitch.Checked = entry.Value;
            tvLabel.Text = entry.Label;
            tvSummary.Text = entry.Detail;
            // Detail that is blank or only whitespace hides the summary line entirely, so no empty
            // gap is left under the label.
            tvSummary.Visibility = string.IsNullOrWhiteSpace(entry.Detail) ? ViewStates.Gone : ViewStates.Visible;
            UpdateIcon();

            swSwitch.CheckedChange += CheckedChanged;
            Entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, bool value)
        {
            if (swSwitch.Checked != value)
            {
                swSwitch.Checked = value;
            }
        }

        private void UpdateIcon()
        {
            // A named drawable resource wins over raw bytes when both are set; with neither, the
            // icon is removed from the layout.
            if (Entry.ImageBytes == null && string.IsNullOrWhiteSpace(Entry.Image))
            {
                ivIcon.Visibility = ViewStates.Gone;
                return;
            }

            ivIcon.Visibility = ViewStates.Visible;

            if (!string.IsNullOrWhiteSpace(Entry.Image))
            {
                ivIcon.SetImageResource(ResourceManager.GetDrawableByName(Entry.Image));
                return;
            } else
            if(Entry.ImageBytes != null)
            {
                // The bytes are decoded as one whole image, from offset 0 over their full length.
                ivIcon.SetImageBitmap(BitmapFactory.DecodeByteArray(Entry.ImageBytes, 0, Entry.ImageBytes.Length));
                return;
            }
        }

        /// <summary>
        /// Only the ValueChanged subscription is removed, because that event lets the entry hold a
        /// reference to this view; the switch handler belongs to the view itself.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
