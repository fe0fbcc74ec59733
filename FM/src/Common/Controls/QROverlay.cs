/*
 * Builds a grid overlay with a white hint label at the top and a centred row of Cancel, Light and
 * "No QR code?" buttons at the bottom. It re-raises each button click, and any tap on the grid, as
 * its own event with the overlay as sender. The "No QR code?" button stays hidden until
 * SetManulButtonVisible(true) is called.
 */
using System;
using Common.Utilities;
using Xamarin.Forms;

namespace FM.Common.Controls
{
    /// <summary>The layer over the QR scanner's camera view: a hint, Cancel, torch and "No QR code?" buttons.</summary>
    public class QROverlay : Grid
    {
        public event EventHandler CancelClicked;
        public event EventHandler TorchClicked;
        public event EventHandler ManualClicked;
        public event EventHandler Tapped;

        private readonly Label InfoLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start, Margin = 20 };
        private readonly Button ManualButton = new Button { Text = L.T("No QR code?"), TextColor = Color.White, BackgroundColor = Color.Transparent, IsVisible = false };

        public QROverlay()
        {
            var cancelButton = new Button { Text = L.T("Cancel"), TextColor = Color.White, BackgroundColor = Color.Transparent };
            var torchButton = new Button { Text = L.T("Light"), TextColor = Color.White, BackgroundColor = Color.Transparent };
            // Each relay passes this overlay rather than the inner button as sender, so
            // subscribers never handle the private controls directly.
            cancelButton.Clicked += (s, e) => CancelClicked?.Invoke(this, e);
            torchButton.Clicked += (s, e) => TorchClicked?.Invoke(this, e);
            ManualButton.Clicked += (s, e) => ManualClicked?.Invoke(this, e);

            // The recognizer is attached to the grid itself, so a tap on the overlay's area raises
            // Tapped alongside any button event.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Tapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);

            Children.Add(InfoLabel);
            Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                Margin = 20,
                Children = { cancelButton, torchButton, ManualButton }
            });
        }

        public void SetInfoText(string text)
        {
            InfoLabel.Text = text;
        }

        public void SetManulButtonVisible(bool visible)
        {
            ManualButton.IsVisible = visible;
        }
    }
}
