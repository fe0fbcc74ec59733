/*
 * Shows a form row on Android by inflating a horizontal or vertical layout into a vertical
 * LinearLayout, then binding its label, detail text, icon and accessory image to a
 * NavigateFormEntry. SetEntry stores the entry and pushes its state into the views. After that,
 * the entry's ValueChanged event re-runs the detail and accessory updates on the main thread. Taps
 * on the row go to the entry's DispatchClicked, and taps on the info accessory go to its
 * DetailClicked. DisposeFormEntryView detaches the value handler, so the entry stops updating this
 * view.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Common.Controls.Form;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;

using Device = Xamarin.Forms.Device;

using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class NavigateFormEntry_Android : LinearLayout, IFormViewEntry
    {
        /// <summary>
        /// Null until SetEntry runs. Every Update method dereferences it, so they must only run
        /// after SetEntry.
        /// </summary>
        private NavigateFormEntry Entry;

        TextView tvLabel;
        TextView tvDetail;
        ImageView ivAccessory;
        ImageView ivIcon;

        public NavigateFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public NavigateFormEntry_Android(Context context, NavigateFormEntry entry) : base(context)
        {
            // The orientation has to be read before SetEntry, because it picks which layout is
            // inflated and so which child views exist.
            init(entry.Orientation);
            SetEntry(entry);
        }

        public NavigateFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public NavigateFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        /// <summary>
        /// The LinearLayout itself always stacks vertically; the orientation argument only chooses
        /// the layout resource. Constructors without an entry get the horizontal layout by default.
        /// </summary>
        void init(NavigateFormEntry.CellOrientation orientation = NavigateFormEntry.CellOrientation.Horizontal)
        {
            Orientation = Orientation.Vertical;
            if (orientation == NavigateFormEntry.CellOrientation.Horizontal)
            {
                Inflate(Context, Resource.Layout.form_entry_navigate_horizontal, this);
            }
            else
            {
                Inflate(Context, Resource.Layout.form_entry_navigate_vertical, this);
            }

            // FindViewById returns null for ids missing from the inflated layout. That is why the
            // detail and accessory updates check tvDetail and ivAccessory for null, while tvLabel
            // and ivIcon are used unchecked.
            tvDetail = FindViewById<TextView>(Resource.Id.tvDetail);
            tvLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            ivAccessory = FindViewById<ImageView>(Resource.Id.ivAccessory);
            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
        }

        void View_Clicked(object sender, EventArgs e)
        {
            Entry?.DispatchClicked();
        }

        public void SetEntry(NavigateFormEntry entry)
        {
            Entry = entry;
            tvLabel.Text = entry.Label;
            tvLabel.SetTextColor(entry.LabelColor.ToAndroid());
            UpdateDetailText();
            UpdateAccessory();
            UpdateIcon();

            Entry.ValueChanged += Entry_ValueChanged;
            Entry.IsRequiredChanged += Entry_IsRequiredChanged;

            // The row becomes clickable only when the entry has a Clicked handler; otherwise taps
            // on it do nothing.
            if (Entry.Clicked != null)
            {
                Click += View_Clicked;
                Clickable = true;
            }
            else
            {
                Clickable = false;
            }
        }

        private void Entry_ValueChanged(object sender, string e)
        {
            // Posting to the main thread keeps the view changes on the UI thread, whichever thread
            // raises ValueChanged.
            Device.BeginInvokeOnMainThread(() => 
                {
                    UpdateDetailText();
                    UpdateAccessory();
                });
        }

        private void Entry_IsRequiredChanged(object sender, bool isRequired)
        {
            Device.BeginInvokeOnMainThread(() => UpdateDetailText());
        }

        private void UpdateIcon()
        {
            // The icon view is collapsed when the entry has neither a drawable name nor image
            // bytes.
            if (Entry.ImageBytes == null && String.IsNullOrWhiteSpace(Entry.Image))
            {
                ivIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                ivIcon.Visibility = ViewStates.Visible;

                // When both are set, the named drawable wins over ImageBytes.
                if (!String.IsNullOrWhiteSpace(Entry.Image))
                {
                    ivIcon.SetImageResource(ResourceManager.GetDrawableByName(Entry.Image));
                }
                else if (Entry.ImageBytes != null)
                {
                    ivIcon.SetImageBitmap(BitmapFactory.DecodeByteArray(Entry.ImageBytes, 0, Entry.ImageBytes.Length));
                }

                // Transparent means no tint. Any other colour replaces the colour of the icon's
                // visible pixels through SrcIn.
                if (Entry.ImageTintColor != Xamarin.Forms.Color.Transparent)
                {
                    var filter = new PorterDuffColorFilter(Entry.ImageTintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                    ivIcon.SetColorFilter(filter);
                }
            }
        }

        private void UpdateDetailText()
        {
            if (tvDetail == null)
                return;

            // With an empty DisplayValue the row shows the placeholder with its required marker,
            // in the shared placeholder colour; a real value is shown in gray.
            if (String.IsNullOrEmpty(Entry.DisplayValue))
            {
                tvDetail.Text = Entry.PlaceHolderWithRequiredText;
                tvDetail.SetTextColor(FormEntry.PlaceHolderColor.ToAndroid());
            }
            else
            {
                tvDetail.Text = Entry.DisplayValue;
                tvDetail.SetTextColor(Color.Gray);
            }

            // Whitespace-only text, for example no value and a blank placeholder, collapses the
            // detail line so it takes no space.
            tvDetail.Visibility = (string.IsNullOrWhiteSpace(tvDetail.Text)) ? ViewStates.Gone : ViewStates.Visible;
        }

        private void UpdateAccessory()
        {
            if (ivAccessory != null)
            {
                // The click handler is removed first so repeated updates never stack handlers;
                // only the DetailButton case attaches it again.
                ivAccessory.Click -= IvAccessoryOnClick;
            }

            switch (Entry.CellAccessory)
            {
                case AccessoryType.None:
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Gone;
                    break;
                case AccessoryType.DisclosureIndicator:
                    ivAccessory?.SetImageResource(Resource.Drawable.DisclosureArrow);
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Visible;
                    break;
                case AccessoryType.Checkmark:
                    ivAccessory?.SetImageResource(Resource.Drawable.Checkmark);
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Visible;
                    break;
                case AccessoryType.DetailButton:
                    ivAccessory?.SetImageResource(Resource.Drawable.Info);
                    ivAccessory?.SetTintColor(CalbedexUtil.CalbedexGreenColor);
                    if (ivAccessory != null)
                        ivAccessory.Click += IvAccessoryOnClick;
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Visible;
                    break;
                case AccessoryType.DetailDisclosureButton:
                    // Invisible, unlike Gone, keeps the accessory's space in the layout while
                    // showing nothing.
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Invisible;
                    break;
                case AccessoryType.PlusButton:
                    ivAccessory?.SetImageResource(Resource.Drawable.Add);
                    ivAccessory?.SetTintColor(CalbedexUtil.CalbedexGreenColor);
                    if (ivAccessory != null)
                        ivAccessory.Visibility = ViewStates.Visible;
                    break;
            }
        }

        private void IvAccessoryOnClick(object sender, EventArgs eventArgs)
        {
            Entry.DetailClicked?.Invoke();
        }

        /// <summary>
        /// Only the ValueChanged and IsRequiredChanged subscriptions are undone here; the row's Click handler stays
        /// attached.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            Entry.IsRequiredChanged -= Entry_IsRequiredChanged;
        }
    }
}
