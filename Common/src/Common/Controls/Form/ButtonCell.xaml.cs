/*
 * Shows a ButtonFormEntry's Value as the label text and keeps it in step through ValueChanged,
 * while the text color is read from the entry only once.
 */
using Common.Controls.Form.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonCell : ViewCell
    {
        public ButtonCell(ButtonFormEntry entry)
        {
            InitializeComponent();
            ButtonLabel.TextColor = entry.TextColor;
            UpdateValue(entry.Value);

            entry.ValueChanged += (s, e) =>
            {
                UpdateValue(e);
            };
        }

        private void UpdateValue(string value)
        {
            ButtonLabel.Text = value;
        }
    }
}
