/*
 * Binds a switch row to a BoolFormEntry in both directions. Toggling the switch writes the entry's
 * Value, and the entry's ValueChanged event moves the switch; an optional icon is loaded from a
 * file path or from raw bytes.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoolCell : ViewCell
    {
        public BoolFormEntry Entry;

        public BoolCell(BoolFormEntry entry)
        {
            InitializeComponent();
            Entry = entry;
            Entry.ValueChanged += (s, e) =>
            {
                UpdateValues(e);
            };
            TextLabel.Text = entry.Label;
            MySwitch.IsToggled = entry.Value;

            // A file path takes precedence when both are set, and with neither the icon is hidden.
            if (string.IsNullOrEmpty(entry.Image) && entry.ImageBytes == null)
            {
                IconImage.IsVisible = false;
            }
            else if (!string.IsNullOrEmpty(entry.Image))
            {
                IconImage.Source = ImageSource.FromFile(entry.Image);
            }
            else
            {
                IconImage.Source = ImageSource.FromStream(() => new MemoryStream(entry.ImageBytes));
            }

            // This is subscribed only after the initial IsToggled assignment, so setting up the
            // switch does not write back into the entry.
            MySwitch.Toggled += MySwitch_Toggled;
        }

        private void MySwitch_Toggled(object sender, ToggledEventArgs toggledEventArgs)
        {
            Entry.Value = toggledEventArgs.Value;
        }

        void UpdateValues(bool value)
        {
            MySwitch.IsToggled = value;
        }
    }
}
