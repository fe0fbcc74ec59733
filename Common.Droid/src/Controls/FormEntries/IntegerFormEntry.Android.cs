/*
 * Android view for an integer form field: a number-key text input whose text is kept in step with
 * the entry's TypedValue in both directions. Every constructor inflates the layout and binds the
 * wrapper first. SetEntry then shows the label as the hint, optionally focuses the field and opens
 * the keyboard, and hooks the text and value events. Typing writes the text into TypedValue and
 * sets or clears a missing-value error. A ValueChanged from the entry copies TypedValue back into
 * the text.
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
using Xamarin.Forms;

using AndroidResource = Android.Resource;
using Common.Controls.Form;
using Common.Utilities;
using Android.Support.Design.Widget;
using static Android.Views.View;
using Android.Views.InputMethods;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class IntegerFormEntry_Android : LinearLayout, IFormViewEntry
	{
		IntegerFormEntry Entry;
        TextInputLayout etTextWrapper;

        public IntegerFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public IntegerFormEntry_Android(Context context, IntegerFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry, context);
        }

        public IntegerFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public IntegerFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Android.Widget.Orientation.Vertical;

            var li = Inflate(Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            // ClassNumber makes the keyboard offer digits, but the value still travels as a string
            // into TypedValue.
            etTextWrapper.EditText.InputType = Android.Text.InputTypes.ClassNumber;
        }

        public void SetEntry(IntegerFormEntry entry, Context context)
		{
			Entry = entry;
            etTextWrapper.Hint = entry.LabelWithRequiredText;

			if (entry.FocusOnCreate)
			{
                etTextWrapper.RequestFocus();
                var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputMethodManager.ShowSoftInput(etTextWrapper.EditText, ShowFlags.Implicit);
                inputMethodManager.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.NotAlways);
			}

			etTextWrapper.EditText.SetSelectAllOnFocus(Entry.SelectAllOnFocus);
			// This runs before the handlers are attached, so filling the initial text does not
			// write back into TypedValue.
			UpdateText();

			etTextWrapper.EditText.AfterTextChanged += EditText_TextChanged;
			Entry.ValueChanged += Entry_ValueChanged;
		}

        private void EditText_TextChanged(object sender, AfterTextChangedEventArgs e)
        {
            Entry.TypedValue = etTextWrapper.EditText.Text;

            // A required field that is empty or only whitespace shows the translated error. Any
            // other text clears the error and disables the error area.
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
            {
                etTextWrapper.Error = Language.Translate("Value missing");
            }
            else
            {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }

        }

        void Entry_ValueChanged(object sender, int? e)
		{
            UpdateText();
		}

		void UpdateText()
		{
            // Setting Text raises AfterTextChanged, which writes TypedValue again. This equality
            // check ends that round trip once the text and the value match.
            if (etTextWrapper.EditText.Text == Entry.TypedValue)
            {
                return;
            }

            // Hint animation is paused so that a programmatic fill does not animate the floating
            // hint.
            etTextWrapper.HintAnimationEnabled = false;
            etTextWrapper.EditText.Text = Entry.TypedValue;

			// Puts the caret after the last character. A null text gives position 0.
			etTextWrapper.EditText.SetSelection(etTextWrapper.EditText.Text?.Length ?? 0);

			etTextWrapper.HintAnimationEnabled = true;
		}

		public void DisposeFormEntryView()
		{
            Entry.ValueChanged -= Entry_ValueChanged;
		}
	}
}
