/*
 * Edits a numeric model value as text inside a Material TextInputLayout. The edit text accepts
 * signed decimal numbers. Each text change is checked against the model's maximum, written back to
 * the model's TypedValue and validated for required entries. SetEntry can also focus the field and
 * raise the soft keyboard when the view is created.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    public class FloatFormEntry_Android : LinearLayout
    {
        FloatFormEntry Entry;
        TextInputLayout etTextWrapper;

        public FloatFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public FloatFormEntry_Android(Context context, FloatFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry, context);
        }

        public FloatFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public FloatFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            this.Orientation = Orientation.Vertical;
            Inflate(this.Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = this.FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            // The signed and decimal flags let the keyboard offer a minus sign and a decimal
            // separator.
            etTextWrapper.EditText.InputType =  global::Android.Text.InputTypes.ClassNumber | global::Android.Text.InputTypes.NumberFlagSigned | global::Android.Text.InputTypes.NumberFlagDecimal;
        }

        public void SetEntry(FloatFormEntry entry, Context context)
        {
            Entry = entry;
            etTextWrapper.Hint = Entry.LabelWithRequiredText;
            if (entry.FocusOnCreate)
            {
                etTextWrapper.RequestFocus();
                // Forces the soft keyboard up so a field focused on creation is ready for typing
                // without a tap.
                var im = context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                im.ShowSoftInput(etTextWrapper.EditText, Android.Views.InputMethods.ShowFlags.Forced);
                im.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
            }
            UpdateText();
            etTextWrapper.EditText.SetSelectAllOnFocus(entry.SelectAllOnFocus);
            // The listener is attached only after UpdateText has filled the field, so that initial
            // fill does not echo back into the model.
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
        }

        void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // A maximum of zero or less means no limit; for example, with a maximum of 100, typing
            // 150 restores the last accepted TypedValue and puts the cursor at its end instead of
            // storing 150.
            if (!string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text) && Entry.MaxValue > 0 && CalbedexUtil.ParseDouble(etTextWrapper.EditText.Text) > Entry.MaxValue)
            {
                etTextWrapper.EditText.Text = this.Entry.TypedValue;
                etTextWrapper.EditText.SetSelection(etTextWrapper.EditText.Text?.Length ?? 0);
                return;
            }
            this.Entry.TypedValue = etTextWrapper.EditText.Text;

            // A required, blank field shows an error; otherwise the error is cleared and its space
            // collapsed.
            if (Entry.IsRequired && String.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
            {
                etTextWrapper.Error = Language.Translate("Value missing", null);
            }
            else
            {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }

        void UpdateText()
        {
            if (etTextWrapper.EditText.Text != this.Entry.TypedValue)
            {
                // Turning hint animation off while the text is set makes the floating label jump
                // straight to its raised position instead of animating.
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = this.Entry.TypedValue;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }
    }
}
