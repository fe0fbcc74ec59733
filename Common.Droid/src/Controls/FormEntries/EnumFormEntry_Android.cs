/*
 * Shows a labelled choice from an EnumFormEntry's item list and lets the user pick one in a
 * single-choice dialog. Assigning SelectedItem writes the item's value into the model and
 * refreshes the detail text. SetEntry points the model's SelectedItemChanged callback at that same
 * setter, so changes made on the model side redraw the view.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using DialogResult = Common.Controls.Form.DialogResult;

namespace Common.Droid.Controls.FormEntries
{
    public class EnumFormEntry_Android : LinearLayout
    {
        EnumFormEntry Entry;
        TextView tvDetail;
        TextView tvLabel;

        /// <summary>
        /// Assigning null clears both the model value and the shown text.
        /// </summary>
        public Common.Controls.Form.EnumDataItem SelectedItem { set
            {
                Entry.Value = value?.Value; UpdateDetailText(value?.DisplayValue);
            } }


        public EnumFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public EnumFormEntry_Android(Context context, EnumFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public EnumFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public EnumFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            this.Orientation = Orientation.Vertical;
            Inflate(this.Context, Resource.Layout.form_entry_enum, this);
            tvDetail = this.FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = this.FindViewById<TextView>(Resource.Id.tvLabel);
            this.Click += View_Clicked;
        }
        
        void View_Clicked(object sender, EventArgs e)
        {
            // The dialog pre-checks the model's current item by its index, or nothing (-1) when
            // none is selected; Cancel closes it without changes.
            var builder = new AlertDialog.Builder(this.Context);
            var dialog = builder
                .SetTitle(Entry.Label)
                .SetSingleChoiceItems(Entry.Items.Select(x => x.DisplayValue).ToArray(), this.Entry.SelectedItem?.Index ?? -1, DialogItemSelected)
                .SetNegativeButton("Cancel", (o, ee) => { })
                .Show();
        }

        void DialogItemSelected(object sender, DialogClickEventArgs e)
        {
            // Takes the checked position from the dialog's list rather than from the event, then
            // closes the dialog after a single tap.
            var alert = (AlertDialog)sender;
            var which = alert.ListView.CheckedItemPosition;
            if (which >= 0 && which <= Entry.Items.Count)
                this.SelectedItem = Entry.Items[which];
            else
                SelectedItem = null; //to allow for null selections
            alert.Dismiss();
        }
        

        public void SetEntry(EnumFormEntry entry)
        {
            Entry = entry;
            tvLabel.Text = entry.Label;
            // This is an assignment, not a subscription, so it replaces any earlier callback and
            // only the most recently bound view reacts.
            Entry.SelectedItemChanged = (e) => 
            {
                UpdateValue(e);
            };
            // Pushing the model's current item through the setter fills the detail text on first
            // display.
            SelectedItem = Entry.SelectedItem;
        }

        void UpdateValue(EnumDataItem e)
        {
            this.SelectedItem = e;
        }

        /// <summary>
        /// A null display value shows empty text and hides the detail line.
        /// </summary>
        void UpdateDetailText(string text)
        {
            if (this.tvDetail != null)
            {
                tvDetail.Text = text ?? "";
                tvDetail.Visibility = String.IsNullOrWhiteSpace(text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }
}
