using Android.Views;
using Common.Controls.Form;

namespace Common.Droid.Controls.FormEntries
{
    /// <summary>
    /// Resolve a <see cref="FormEntry" /> for your app
    /// </summary>
    public interface IAppSpecificFormEntryResolver
    {
        /// <summary>
        /// Get the <see cref="View" /> for a <see cref="FormEntry" />
        /// </summary>
        /// <param name="entry">the <see cref="FormEntry" /></param>
        /// <returns>the <see cref="View" /></returns>
        View GetView(FormEntry entry);
    }
}
