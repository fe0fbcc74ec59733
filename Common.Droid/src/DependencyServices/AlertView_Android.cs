/*
 * Shows a native Android alert dialog with a single text box and hands the typed text back through
 * the alert's OnClosed callback.
 */
using Common.Controls;
using Xamarin.Forms;

using Android.Widget;
using Android.Support.V7.App;
using Common.DependencyServices;
namespace Common.Droid.DependencyServices
{
    public class AlertView_Android : IAlertView
    {

        public void DisplayTextAlert(Common.Controls.TextAlert textAlert)
        {
            //Xamarin doesn't provide a built-in input textbox in alerts like ios
            //  for now we use the native AlertDialog from android
            //  https://developer.xamarin.com/recipes/android/fundamentals/alert_dialog/create_a_custom_dialog_box/
            var builder = new AlertDialog.Builder(Forms.Context);
            // Title, message and button labels all come from the shared TextAlert object, so this
            // dialog shows the same wording as other platforms.
            builder.SetTitle(textAlert.Title);
            builder.SetMessage(textAlert.Text);
            // The EditText is captured by the positive-button handler below, which reads its Text
            // when that button is clicked.
            var edit = new EditText(Forms.Context);
            builder.SetView(edit);
            builder.SetPositiveButton(textAlert.PrimaryButton, (senderAlert, args) =>
            {
                // Only the primary button reports back: the button label and the entered text go
                // to OnClosed.
                textAlert.OnClosed(new TextAlertArgs { Button = textAlert.PrimaryButton, Text = edit.Text });
            });
            // The cancel button is wired with an empty handler, so dismissing this way closes the
            // dialog without calling OnClosed.
            builder.SetNeutralButton(textAlert.CancelButton, (senderAlert, args) => { });
            builder.Show();
            // Focus is requested after Show so the text box is already part of the displayed
            // dialog.
            edit.RequestFocus();
        }
    }
}
