/*
 * Moves the Android cursor to the end of an ExtendedEntry's text each time the entry gains focus.
 * OnElementChanged attaches the focus handler to the new element and detaches it from the old one,
 * so a reused renderer only reacts to the element it is drawing now.
 */
using Android.Widget;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Entry = Xamarin.Forms.Entry;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(Android_EntryRenderer))]
namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Android entry renderer.
    /// </summary>
    class Android_EntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Ons the element changed.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                e.NewElement.Focused += Element_Focused;
            }
            if (e.OldElement != null)
            {
                e.OldElement.Focused -= Element_Focused;
            }
        }

        /// <summary>
        /// Element_s the focused.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Element_Focused(object sender, FocusEventArgs e)
        {
            // Only acts on gaining focus with non-empty text. For "abc" the selection is placed at
            // 3, after the last character, with nothing highlighted.
            if (Control != null && e.IsFocused && Control.Text.Length > 0)
            {
                Control.SetSelection(Control.Text.Length);
            }
        }
    }
}
