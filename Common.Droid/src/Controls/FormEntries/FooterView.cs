/*
 * Shows a single gray text line below a form, inflated from the footer layout. Every constructor
 * runs Init, so Label exists before UpdateText is called, and the constructor taking text fills it
 * straight away.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class FooterView : LinearLayout
    {
        TextView Label;
        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java instance; it still
        /// inflates the layout like the others.
        /// </summary>
        public FooterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public FooterView(Context context) : base(context)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public FooterView(Context context, string footerText) : base (context)
        {
            Init();
            this.UpdateText(footerText);
        }

        private void Init()
        {
            this.Orientation = Orientation.Vertical;
            Inflate(this.Context, Resource.Layout.form_footer, this);
            Label = this.FindViewById<TextView>(Resource.Id.textLabel);
            // The gray is set in code, so it overrides any text colour from the layout.
            Label.SetTextColor(Xamarin.Forms.Color.Gray.ToAndroid());
        }

        public void UpdateText(string footerText)
        {
            Label.Text = footerText;
        }
    }
}
