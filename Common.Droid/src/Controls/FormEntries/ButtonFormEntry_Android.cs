/*
 * Displays a ButtonFormEntry as a tappable row whose label follows the entry's Value and whose
 * taps call the entry's Clicked action. Only the constructor that takes an entry binds it and sets
 * the label color. Views made by the other constructors have no entry, so taps on them do nothing.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class ButtonFormEntry_Android : LinearLayout, IFormViewEntry
    {
        ButtonFormEntry Entry;

		/// <summary>
		/// Used when the runtime wraps an instance that already exists on the Java side.
		/// </summary>
		public ButtonFormEntry_Android (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			Init ();
		}

		public ButtonFormEntry_Android (Context context) : base (context)
		{
	        Init ();
		}

		public ButtonFormEntry_Android(Context context, IAttributeSet attrs) : base (context, attrs)
		{
	        Init ();
		}

		public ButtonFormEntry_Android (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
	        Init ();
		}

		public ButtonFormEntry_Android (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes)
		{
			Init ();
		}

        public ButtonFormEntry_Android(Context context, ButtonFormEntry entry) : base(context)
        {
            Init();
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;
            UpdateValue(entry.Value);

            Label.SetTextColor(Entry.TextColor.ToAndroid());
        }

        private void Entry_ValueChanged(object sender, string e)
        {
            UpdateValue(e);
        }

        public TextView Label;

		private void Init ()
		{
            this.Orientation = Android.Widget.Orientation.Vertical;
            Inflate(base.Context, Resource.Layout.form_entry_button, this);
            Label = FindViewById<TextView>(Resource.Id.buttonLabel);
			Click += View_Clicked;
		}

        void UpdateValue(string value)
        {
            Label.Text = value;
        }

        void View_Clicked(object sender, EventArgs e)
        {
            // Both the entry and its Clicked action may be null, and either one turns a tap into a
            // no-op.
            Entry?.Clicked?.Invoke();
        }

        /// <summary>
        /// Expects a view built with an entry; it removes the subscription that lets the entry
        /// reach this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
