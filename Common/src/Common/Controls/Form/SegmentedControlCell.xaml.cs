/*
 * Shows a SegmentedControlEntry as a segmented control inside InnerContentView and builds a new
 * control each time the entry raises ValueChanged. When the user picks a segment, the control's
 * selected id and data are copied into the current Entry.Value and passed to
 * Entry.OnSelectionChanged. On phones the content fills the row, and on other devices it is sized
 * from the device width.
 */
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using System;
using Xamarin.Forms;

namespace Common.Controls.Form {
    public partial class SegmentedControlCell : ViewCell {

        private SegmentedControlEntry Entry;
        private SegmentedControl SegmentedControl;

        public SegmentedControlCell(SegmentedControlEntry entry) {

            this.Entry = entry;
            this.Entry.ValueChanged +=                (s, e) => { this.UpdateValue( e); };
            InitializeComponent();

            if (Device.Idiom == TargetIdiom.Phone) {
                this.InnerContentView.HorizontalOptions = LayoutOptions.FillAndExpand;
            } else {
                // Three quarters of the device width, e.g. a width of 1024 gives 768.
                this.InnerContentView.WidthRequest      =    DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width * .75;
            }

            // Visibility depends on Label, but the shown text is LabelWithRequiredText.
            this.FormLabel.IsVisible = !string.IsNullOrWhiteSpace( entry.Label);
            this.FormLabel.Text = entry.LabelWithRequiredText;

            this.UpdateValue(entry.Value);
        }

        private void UpdateValue(SegmentedControlData newValue) {

            // Detaches the old control's handler before replacing it, so a discarded control can
            // no longer write into Entry.
            if (this.SegmentedControl != null) {
                this.SegmentedControl.ValueChanged -= this.SegmentedControl_ValueChanged;
                this.SegmentedControl               = null;
            }

            // newValue must not be null, because its Items and SelectedValue are read here.
            this.SegmentedControl = new SegmentedControl {
                ApportionsSegmentWidthsByContent    = this.Entry.ApportionsSegmentWidthsByContent,
                Children                            = newValue.Items,
                SelectedOptionID                    = newValue.SelectedValue,
                IsDeselectable                      = this.Entry.IsDeselectable,
                HeightSize                          = this.Entry.HeightSize,
                TintColor                           = Color.DarkGray,
            };

            this.SegmentedControl.ValueChanged += this.SegmentedControl_ValueChanged;

            this.InnerContentView.Content = this.SegmentedControl;
        }

        private void SegmentedControl_ValueChanged(object sender, EventArgs e) {

            // Updates the existing Entry.Value object in place rather than assigning a new one.
            this.Entry.Value.SelectedValue  = this.SegmentedControl.SelectedOptionID;
            this.Entry.Value.SelectedData   = this.SegmentedControl.SelectedData;

            this.Entry.OnSelectionChanged( this.SegmentedControl.SelectedData);
        }

    }
}
