/*
 * Binds a multi-line editor to a TextMultiLineFormEntry: typed text is written to the entry, and
 * the entry's ValueChanged replaces the editor text. The container holds a minimum height derived
 * from MinimumLines, lets the editor grow past it, and asks the entry to refresh the layout once
 * the user has edited.
 */
using System;
using Common.Controls.Form.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditorCell : ViewCell
    {
        public TextMultiLineFormEntry Entry;

        /// <summary>
        /// For example, 3 minimum lines give 3 × 20.5 + 16 = 77.5.
        /// </summary>
        double MinimumHeight
        {
            get { return Entry.MinimumLines * 20.5 + 16; }
        }

        /// <summary>
        /// This stays false until the first TextChanged, so size changes from the initial layout do
        /// not call RefreshLayout.
        /// </summary>
        bool OnCellSizeChangedEnabled = false;

        public EditorCell(TextMultiLineFormEntry entry)
        {
            Entry = entry;
            
            InitializeComponent();

            // Without a title, the label with its required marker becomes the placeholder. With a
            // title, the title shows the label and the placeholder keeps only the required text.
            if (!entry.ShowLabelAsTitleiOS)
            {
                TitleLabel.IsVisible = false;
                TextEditor.Placeholder = Entry.LabelWithRequiredText;
                MainContainer.Padding = new Thickness(10, 5);
            }
            else
            {
                TitleLabel.Text = Entry.Label;
                TextEditor.Placeholder = Entry.RequiredText;
                TextEditor.TextColor = Color.Gray;
                MainContainer.Padding = new Thickness(10, 12, 5, 5);
            }

            TextEditor.PlaceholderColor = FormEntry.PlaceHolderColor;
            TextEditor.Text = Entry.Value;

            TextEditor.TextChanged += TextEditor_TextChanged;
            TextEditor.SizeChanged += TextEditor_SizeChanged;
            TextEditor.Keyboard = Keyboard.Create(KeyboardFlags.Spellcheck);
          
            Entry.ValueChanged += Entry_ValueChanged;

            Tapped += (s, e) =>
            {
                TextEditor.Focus();
            };
        }

        private void Entry_ValueChanged(object sender, string value)
        {
            TextEditor.Text = value;
        }

        private void TextEditor_TextChanged(object sender, EventArgs e)
        {
            OnCellSizeChangedEnabled = true;
            Entry.Value = TextEditor.Text;
        }

        private void TextEditor_SizeChanged(object sender, EventArgs e)
        {
            // A request of -1 lets the container follow the editor once it is taller than the
            // minimum; otherwise the minimum height is held.
            EditorContainer.HeightRequest = (TextEditor.Height) > MinimumHeight ? -1 : MinimumHeight;

            // Ekstra refresh hvis cellehøjden ændrer sig
            if (OnCellSizeChangedEnabled)
            {
                Entry.RefreshLayout();
            }
        }
    }

    public class DynamicEditor : Editor
    {
        public DynamicEditor()
        {
            Keyboard = Keyboard.Text;
            // Resizing on text changes makes the editor's height follow its content.
            AutoSize = EditorAutoSizeOption.TextChanges; // Vigtig for autosize: Text only
        }
    }
}
