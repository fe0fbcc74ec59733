/*
 * Declares one disposal hook that a form entry view implements.
 */
namespace Common.Controls.Form
{
    public interface IFormViewEntry
    {
        void DisposeFormEntryView();
    }
}
