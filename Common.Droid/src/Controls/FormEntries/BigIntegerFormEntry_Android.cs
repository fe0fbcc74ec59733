/*
 * Renders a numeric text form field on Android and keeps it in step with a BigIntegerFormEntry
 * model. Each constructor inflates the shared text layout and limits the keyboard to numbers. The
 * constructor that takes an entry binds it at once; the others leave the view unbound until
 * SetEntry is called. Binding fills the hint and the initial text, can force focus and the
 * keyboard, and only then hooks AfterTextChanged. From then on, each edit copies the raw text into
 * the entry and refreshes the required-field error.
 */
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls;
using Common.Controls.Form;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Droid.Controls.FormEntries
{
    public class BigIntegerFormEntry_Android : LinearLayout
    {
        private BigIntegerFormEntry Entry;
        private TextInputLayout etTextWrapper;

        public BigIntegerFormEntry_Android(Context context)
            : base(context)
        {
            init();
        }

        public BigIntegerFormEntry_Android(Context context, BigIntegerFormEntry entry)
            : base(context)
        {
            init();
            SetEntry(entry, context);
        }

        public BigIntegerFormEntry_Android(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            init();
        }

        public BigIntegerFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            this.Orientation = Android.Widget.Orientation.Vertical;
            Inflate(base.Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            // ClassNumber is set without the signed or decimal flags, so the keyboard offers plain
            // digits.
            etTextWrapper.EditText.InputType = InputTypes.ClassNumber;
        }
        public void SetEntry(BigIntegerFormEntry entry, Context context)
        {
            Entry = entry;
            etTextWrapper.Hint = Entry.LabelWithRequiredText;

            if (entry.FocusOnCreate)
            {
                etTextWrapper.RequestFocus();



                // RequestFocus only moves focus, so the keyboard is requested separately through
                // the InputMethodManager of the passed context, with both calls using the Forced
                // flag.
                var imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(etTextWrapper.EditText, ShowFlags.Forced);
                imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            }

            etTextWrapper.EditText.SetSelectAllOnFocus(Entry.SelectAllOnFocus);

            // The text is filled before AfterTextChanged is hooked, so loading Entry.Value does
            // not echo back into TypedValue or raise the required-field error.
            UpdateText();

            etTextWrapper.EditText.AfterTextChanged += EditText_TextChanged;
        }

        private void EditText_TextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // Every change passes the current raw text to TypedValue, including an empty string.
            Entry.TypedValue = etTextWrapper.EditText.Text;

            if(Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
            {
                etTextWrapper.Error = "Value missing".Translate();
            }
            else
            {
                etTextWrapper.Error = null;
                // Turning ErrorEnabled off also removes the space TextInputLayout keeps for the
                // error message.
                etTextWrapper.ErrorEnabled = false;
            }
        }

        private void UpdateText()
        {
            if (etTextWrapper.EditText.Text != Entry.Value)
            {
                // Hint animation is paused so a programmatic fill puts the floating label straight
                // into its raised place; the inequality check above skips the write when the text
                // already matches.
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

    }
}
