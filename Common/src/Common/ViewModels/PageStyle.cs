namespace Common.ViewModels
{
    /// <summary>
    /// Page style for page background etc.
    /// </summary>
    public enum PageStyle { Light, Dark }
}
