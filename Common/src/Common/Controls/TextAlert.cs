/*
 * Holds a titled text-entry alert's message and button labels. It shows the alert by passing
 * itself to the IAlertView implementation resolved through DependencyService. It reports the
 * outcome through the Closed event when OnClosed is called with the entered text and the button.
 */
using globalization = System.Globalization;
using System;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
    /// <summary>
    /// Custom Xamarin Forms alert that allows for a text entry option. Displays the native dialog box.
    /// </summary>
    [Obsolete("Use TextEntryPopup instead.")]
    public class TextAlert
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string PrimaryButton { get; set; }
        public string CancelButton { get; set; }

        public TextAlert(string title, string text, string cancelButton, string primaryButton)
        {
            Title = title;
            Text = text;
            PrimaryButton = primaryButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The cancel and primary labels come from L.T. The full constructor takes cancel before
        /// primary.
        /// </summary>
        public TextAlert(string title, string text) : this(title, text, L.T("Cancel"), L.T("OK")) { }

        public event EventHandler<TextAlertArgs> Closed;

        public void OnClosed(TextAlertArgs e)
        {
            Closed?.Invoke(this, e);
        }

        public void Display()
        {
            DependencyService.Get<IAlertView>().DisplayTextAlert(this);
        }
    }

    public class TextAlertArgs : EventArgs
    {
        public string Text { get; set; }
        public string Button { get; set; }
    }
}
