namespace Common.ViewModels
{
    /// <summary>
    /// Sort direction
    /// </summary>
    public enum SortDirection
    {
        Ascending, Descending
    }
}
