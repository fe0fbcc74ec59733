/*
 * Android view for a single-line text form entry that keeps an EditText inside a TextInputLayout
 * in step with a TextFormEntry model. init inflates the layout and finds the wrapper and the plus
 * button; SetEntry then binds the model, so it must run before any text or model event arrives.
 * Typing writes to the model and refreshes the required-field error. Model changes write back to
 * the field only when the text differs, which keeps the two handlers from feeding each other.
 * DisposeFormEntryView unhooks the model event.
 */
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
    public class TextFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private TextFormEntry Entry;
		private Android.Support.Design.Widget.TextInputLayout etTextWrapper;
		private ImageView addButton;

        /// <summary>
        /// Constructors that take no entry leave Entry null until SetEntry is called.
        /// </summary>
        public TextFormEntry_Android(Context context) : base(context)
        {
            init();

        }

        public TextFormEntry_Android(Context context, TextFormEntry entry) : base(context) 
        {
            init();
            SetEntry(entry);
        }

        public TextFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public TextFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

		void init()
		{
			// Give the main container a vertical orientation.
			this.Orientation = Orientation.Vertical;

			// Inflate the actual control view

			Inflate(this.Context, Resource.Layout.form_entry_text, this);
			etTextWrapper = this.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Resource.Id.etTextWrapper);
			addButton = this.FindViewById<ImageView>(Resource.Id.etTextAdd);
		}

        /// <summary>
        /// Copies the typed text into the model, then checks the required rule.
        /// </summary>
        private void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Entry.Value = etTextWrapper.EditText.Text;
            CheckForError();
        }

        private void CheckForError()
        {
            // A required entry with empty or whitespace-only text shows a translated error;
            // otherwise the error is cleared and its space is released.
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text)) {
                etTextWrapper.Error = Language.Translate("Value missing");
            } else {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }

        void UpdateText()
        {
            // Skipping identical text stops a rewrite that would raise TextChanged and push the
            // same value back into the model.
            if (etTextWrapper.EditText.Text != Entry.Value) {
                // Hint animation is turned off around the assignment, so the hint moves to its
                // place at once.
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

        public void SetEntry(TextFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;

			// The plus button is shown only for a Plus accessory; a click forwards to the model's
			// Clicked callback when one is set.
			addButton.Visibility = entry.CellAccessory == AccessoryType.Plus ? ViewStates.Visible : ViewStates.Gone;
			// Each SetEntry call adds another click handler to the button.
			addButton.Click += (s,e) =>
				{
					Entry.Clicked?.Invoke();
				};

			etTextWrapper.Hint = Entry.LabelWithRequiredText;
            UpdateText();
            SetKeyboard();

            // The text listener is attached after UpdateText, so loading the initial value neither
            // writes it back nor shows an error.
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
        }

        void SetKeyboard()
        {
			// Keyboards other than the four listed leave the EditText's input type as the layout
			// defines it.
			if (Entry.Keyboard == Xamarin.Forms.Keyboard.Email) {
				etTextWrapper.EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			} else if (Entry.Keyboard == Xamarin.Forms.Keyboard.Url)
			{
				etTextWrapper.EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationUri;
			}
			else if (Entry.Keyboard == Xamarin.Forms.Keyboard.Telephone)
			{
				etTextWrapper.EditText.InputType = InputTypes.ClassPhone;
			}
			else if(Entry.Keyboard == Xamarin.Forms.Keyboard.Text)
			{
				etTextWrapper.EditText.InputType = InputTypes.ClassText;
			}
        }

        void Entry_ValueChanged(object sender, string e)
        {
            UpdateText();
            CheckForError();
        }

        /// <summary>
        /// Only the model subscription is removed; the text and click handlers stay attached to
        /// this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
