/*
 * Android view for a multi-line text form entry that mirrors a TextMultiLineFormEntry in an
 * EditText inside a TextInputLayout. SetEntry sets the minimum line count and hint, loads the
 * model's value, then wires both directions: typing updates the model and the error state, and
 * model changes update the field only when the text differs. Size changes ask the model to refresh
 * its layout. DisposeFormEntryView removes the model subscription.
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
using Common.Controls.Form.Entries;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class TextMultiLineFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private TextMultiLineFormEntry Entry;
        private Android.Support.Design.Widget.TextInputLayout etTextWrapper;

        public TextMultiLineFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public TextMultiLineFormEntry_Android(Context context, TextMultiLineFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public TextMultiLineFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public TextMultiLineFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            // Give the main container a vertical orientation.
            this.Orientation = Orientation.Vertical;

            // Inflate the actual control view

            Inflate(this.Context, Resource.Layout.form_entry_text_multiline, this);
            etTextWrapper = this.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Resource.Id.etTextWrapper);
        }

        private void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Entry.Value = etTextWrapper.EditText.Text;
            CheckForError();
        }

        /// <summary>
        /// Entry is read here, so SetEntry must have run before the view is first sized.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            Entry.RefreshLayout();
        }

        private void CheckForError()
        {
            // A required entry whose text is empty or whitespace-only shows a translated error;
            // otherwise the error and its reserved space are cleared.
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text)) {
                etTextWrapper.Error = Language.Translate("Value missing");
            } else {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }


        void UpdateText()
        {
            // Equal text is left alone, since rewriting it would raise TextChanged and send the
            // value back into the model.
            if (etTextWrapper.EditText.Text != Entry.Value) {
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

        public void SetEntry(TextMultiLineFormEntry entry)
        {
            Entry = entry;
            // This sets the field's starting height in lines; longer text can still make it grow.
            etTextWrapper.EditText.SetMinLines(Entry.MinimumLines);
            etTextWrapper.Hint = Entry.LabelWithRequiredText;
            UpdateText();
            // Hooked after UpdateText, so filling in the initial value does not echo into the
            // model.
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void Entry_ValueChanged(object sender, string e)
        {
            UpdateText();
            CheckForError();
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
