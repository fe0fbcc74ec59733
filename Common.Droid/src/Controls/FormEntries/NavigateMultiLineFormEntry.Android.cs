/*
 * Android row for a tappable multi-line form entry: a label, a detail line rendered from the
 * entry's FormattedString (or a placeholder when that is blank) and an accessory icon. Taps on the
 * row pass through a shared debounce and then call the entry's Clicked action. SetEntry draws the
 * initial state and subscribes to ValueChanged, whose handler redraws the detail and accessory on
 * the main thread. DisposeFormEntryView unsubscribes.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using Android.Util;
using Android.Widget;

using Math = System.Math;
using Object = Java.Lang.Object;
using Exception = Java.Lang.Exception;
using AndroidResource = Android.Resource;
using Common.Controls.Form.Entries;

using Xamarin.Forms;
using Common.Extensions;
using Common.Controls.Form;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    public class NavigateMultiLineFormEntry_Android : LinearLayout, IFormViewEntry
    {
        NavigateMultiLineFormEntry Entry;
        TextView tvDetail;
        TextView tvLabel;
        ImageView ivAccessory;

        /// <summary>
        /// This field is static, so the debounce window is shared by every instance of this row
        /// type. A tap on one row also blocks taps on the others for 250 ms.
        /// </summary>
        static DateTime lastHandledClick = DateTime.Now;

        public NavigateMultiLineFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public NavigateMultiLineFormEntry_Android(Context context, NavigateMultiLineFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry);
        }

        public NavigateMultiLineFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public NavigateMultiLineFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            var li = Inflate(Context, Resource.Layout.form_entry_navigate_multiline, this);
            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            ivAccessory = FindViewById<ImageView>(Resource.Id.ivAccessory);

            // Registered in init, so every constructor wires the click even before SetEntry
            // supplies Entry.
            this.Click += View_Clicked;
        }

        private void View_Clicked(object sender, EventArgs e)
        {
            // A tap is handled only if more than 250 ms have passed since the last handled one
            // finished. For example, two taps 100 ms apart run the action once.
            if ((DateTime.Now - lastHandledClick).TotalMilliseconds > 250)
            {
                // MaxValue makes the elapsed time negative, so taps arriving while Clicked is
                // still running are ignored. The finally block restarts the window even if the
                // action throws.
                lastHandledClick = DateTime.MaxValue;
                try
                {
                    Entry.Clicked?.Invoke();
                }
                finally
                {
                    lastHandledClick = DateTime.Now;
                }
            }
        }

        public void SetEntry(NavigateMultiLineFormEntry entry)
        {
            Entry = entry;

            tvLabel.Text = entry.Label;

            UpdateDetailText();
            UpdateAccessory();

            Entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, FormattedString e)
        {
            // Redraws through the Forms main-thread dispatcher, so the views are touched on the UI
            // thread whichever thread raised ValueChanged.
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateDetailText();
                UpdateAccessory();
            });
        }

        private void UpdateDetailText()
        {
            if (tvDetail == null)
            {
                return;
            }

            // Converts the FormattedString to a spannable, passing the default font, black and the
            // target view.
            tvDetail.SetText(Entry.Value.ToAttributed(Font.Default, Color.Black, tvDetail), TextView.BufferType.Spannable);
            // Hides the detail line when the rendered text is blank.
            tvDetail.Visibility = string.IsNullOrWhiteSpace(tvDetail.Text) ? ViewStates.Gone : ViewStates.Visible;

            var placeholderText = Entry.PlaceHolderWithRequiredText;
            // When there is no detail text, a non-blank placeholder is shown instead, in the
            // shared placeholder color.
            if(!string.IsNullOrWhiteSpace(placeholderText) && string.IsNullOrWhiteSpace(tvDetail.Text))
            {
                tvDetail.Visibility = ViewStates.Visible;
                tvDetail.SetText(placeholderText, TextView.BufferType.Normal);
                tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
            }
        }

        private void UpdateAccessory()
        {
            // Hidden uses Invisible, which keeps the icon's space, while None uses Gone, which
            // frees it. DetailDisclosureButton and unlisted values leave the icon as it was.
            switch (Entry.CellAccessory)
            {
                case AccessoryType.Checkmark:
                    ivAccessory?.SetImageResource(Resource.Drawable.Checkmark);
                    if (ivAccessory != null)
                    {
                        ivAccessory.Visibility = ViewStates.Visible;
                    }

                    break;

                case AccessoryType.DisclosureArrow:
                    ivAccessory?.SetImageResource(Resource.Drawable.DisclosureArrow);
                    if (ivAccessory != null)
                    {
                        ivAccessory.Visibility = ViewStates.Visible;
                    }
                    break;

                case AccessoryType.Hidden:
                    if (ivAccessory != null)
                    {
                        ivAccessory.Visibility = ViewStates.Invisible;
                    }
                    break;

                case AccessoryType.None:
                    if (ivAccessory != null)
                    {
                        ivAccessory.Visibility = ViewStates.Gone;
                    }
                    break;

                case AccessoryType.DetailDisclosureButton:
                default:
                    break;
            }
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
