using Common.Controls.Form.Entries;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Views;

using Xamarin.Forms;
using Common.Utilities;
using Common.Controls.Form;
using Common.Droid.Utils;
using Common.Extensions;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class SegmentedControlCell_Android : LinearLayout, IFormViewEntry
    {
        SegmentedControlEntry Entry;
        Common.Controls.SegmentedControl SegmentedControl;
        TextView TitleLabel;
        LinearLayout SegmentedControlContainer;

        public SegmentedControlCell_Android(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context) : base(context)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, SegmentedControlEntry entry) : base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_segmentedcontrol, this);
        }

        void SetEntry(SegmentedControlEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;

            TitleLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            SegmentedControlContainer = FindViewById<LinearLayout>(Resource.Id.segmenedControlContainer);

            UpdateValues(Entry.Value);
        }

        private void Entry_ValueChanged(object sender, SegmentedControlData e)
        {
            UpdateValues(e);
        }

        void UpdateValues(SegmentedControlData value)
        {
            // The FormTableViewCell_Android uses a TextView for the Label we want to use our white TextView
            // so we check to see if a label is set and apply it to our control, otherwise our label is hidden.
            if (!string.IsNullOrEmpty(Entry.Label))
            {
                TitleLabel.Text = Entry.LabelWithRequiredText;
            }
            else
            {
                TitleLabel.Visibility = ViewStates.Gone;
            }

            // If we've already created a segmented control, detatch it from the parent view and remove it.
            // We can just recreate the view if the SegmentedControlData changes as it holds the items for the control.
            // This is also to cleanup event subscriptions.
            if (SegmentedControl != null)
            {
                SegmentedControl.ValueChanged -= SegmentedControl_ValueChanged;
                SegmentedControl = null;
            }

            SegmentedControl = new Common.Controls.SegmentedControl
            {
                ApportionsSegmentWidthsByContent = Entry.ApportionsSegmentWidthsByContent,
                Children = value.Items,
                SelectedOptionID = value.SelectedValue,
                IsDeselectable = Entry.IsDeselectable,
                HeightSize = Entry.HeightSize,
                TintColor = Color.DarkGray
            };

            SegmentedControl.ValueChanged += SegmentedControl_ValueChanged;

            SegmentedControlContainer.RemoveAllViews();
            SegmentedControl_Android segmentedControl_Android = new SegmentedControl_Android(Context, SegmentedControl);

            // We need to set the minimum height of our view (For itemized sizing) otherwise the view
            // wont draw properly and can appear squished.  We are using the value from the segmented control which
            // is in DP to initialize the collection view.
            segmentedControl_Android.SetMinimumHeight(CommonUtils.PixelsFromDp((int)SegmentedControl.GetHeightSize()));

            SegmentedControlContainer.AddView(segmentedControl_Android);
        }

        private void SegmentedControl_ValueChanged(object sender, System.EventArgs eventArgs)
        {
            Entry.Value.SelectedValue = SegmentedControl.SelectedOptionID;
            Entry.Value.SelectedData = SegmentedControl.SelectedData;

            Entry.OnSelectionChanged(SegmentedControl.SelectedData);
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
