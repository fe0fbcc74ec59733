/*
 * Shows a Forms segmented control as a horizontal Android RadioGroup with one button per option.
 * The selection is kept in sync in both directions. A checked button writes its option ID to the
 * Forms control, and the control's ValueChanged event checks the matching button. SegmentOptions
 * holds the IDs in the same order as the child views, so a child's index gives its ID.
 * UpdateChildren rebuilds the buttons and both lists from the current options.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

namespace Common.Droid.Controls
{
    public partial class SegmentedControl_Android : RadioGroup
    {
        public List<SegmentButton> RadioButtonList;
        readonly SegmentedControl SegmentedControl;
        /// <summary>
        /// Indexed in parallel with the child views. SetupChildren rebuilds it whenever the buttons
        /// are rebuilt.
        /// </summary>
        List<string> SegmentOptions = new List<string>();

        /// <summary>
        /// Falls back to the app's green when no Forms control is attached.
        /// </summary>
        Android.Graphics.Color TintColor => SegmentedControl?.TintColor.ToAndroid() ?? CalbedexUtil.CalbedexGreenColor.ToAndroid();
        /// <summary>
        /// An unset (Default) Forms background becomes white.
        /// </summary>
        Android.Graphics.Color BackgroundColor => (SegmentedControl?.BackgroundColor != null && SegmentedControl.BackgroundColor != Xamarin.Forms.Color.Default) ? SegmentedControl.BackgroundColor.ToAndroid() : Android.Graphics.Color.White;

        public SegmentedControl_Android(Context context, SegmentedControl segmentedControl) : base(context)
        {
            this.SegmentedControl = segmentedControl;

            Init();
        }

        private void Init()
        {
            this.CheckedChange += OnCheckedChange;
            this.SegmentedControl.ValueChanged += this.SegmentedControlOnValueChanged;

            SetupChildren();
        }

        private void SegmentedControlOnValueChanged(object sender, EventArgs eventArgs)
        {
            // Assumes the sender is the Forms control.
            this.SetSelection((sender as SegmentedControl).SelectedOptionID);
        }

        void OnCheckedChange(Object sender, CheckedChangeEventArgs checkedChangeEventArgs)
        {
            var rg = (RadioGroup)sender;
            // An ID of -1 means the group has no checked button, so the control's value is left
            // unchanged.
            if (rg.CheckedRadioButtonId != -1)
            {
                var radioButton = rg.FindViewById(rg.CheckedRadioButtonId) as SegmentButton;
                var index = rg.IndexOfChild(radioButton);

                // Maps the child index to an option ID. For example, with options a, b and c,
                // checking the second button writes b.
                SegmentedControl.SelectedOptionID = radioButton.Checked ? SegmentOptions[index] : null;

                this.ConfigureAllRadioButtons();
            }
        }

        void SetupChildren()
        {
            this.Orientation = Orientation.Horizontal;
            this.LayoutParameters = new RadioGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            this.RadioButtonList = new List<SegmentButton>();
            this.SegmentOptions = new List<string>();

            // Clears old buttons so the children stay aligned with the fresh lists.
            this.RemoveAllViews();
            for (var index = 0; index < this.SegmentedControl.Children.Count; index++)
            {
                var option = this.SegmentedControl.Children[index];

                var radioButton = new SegmentButton(this.SegmentedControl, option, this.Context);
                this.AddView(radioButton);

                this.RadioButtonList.Add(radioButton);
                this.SegmentOptions.Add(option.ID);
            }

            this.ConfigureAllRadioButtons();
            // Restores the control's current value on the newly built buttons.
            this.SetSelection(this.SegmentedControl.SelectedOptionID);
        }

        public void UpdateChildren()
        {
            this.SetupChildren();
        }

        public void SetSelection(string selectedOptionId)
        {
            for (var index = 0; index < ChildCount; index++)
            {
                var radioButton = (SegmentButton)GetChildAt(index);

                var currentOption = SegmentOptions[index];
                // Compares without case. Only the first match is checked, and if nothing matches,
                // the current check stays.
                if (string.Equals(selectedOptionId, currentOption, StringComparison.OrdinalIgnoreCase))
                {
                    radioButton.Checked = true;
                    return;
                }
            }
        }

        private void ConfigureAllRadioButtons()
        {
            // Restyles every button after a change, so checked and unchecked looks stay
            // consistent.
            for (var i = 0; i < this.RadioButtonList.Count; i++)
            {
                var radioButton = this.RadioButtonList[i];

                this.ConfigureRadioButton(i, radioButton);
            }
        }
    }
}
