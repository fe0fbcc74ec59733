using Common.ViewModels;

namespace Common.Models
{
    public interface IItemFilter<T> : IFilter
    {
        /// <summary>
        /// Return true if T should be included in the filter result.
        /// </summary>
        bool IncludeItem(T item);

        /// <summary>
        /// Returns true if the filter filters anything.
        /// Exclude folder items from test if this flag is true
        /// </summary>
        bool IsFiltering(bool excludeFolder = false);

        /// <summary>
        /// Get sort order of filter
        /// </summary>
        SortType GetSortOrder();

        /// <summary>
        /// Return a deep copy of the filter.
        /// </summary>
        IItemFilter<T> Clone();
    }
}
