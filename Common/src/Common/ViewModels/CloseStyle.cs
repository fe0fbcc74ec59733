/*
 * Close-button styles for a page: Close or Back.
 */
namespace Common.ViewModels
{
    public enum CloseStyle
    {
        Close,
        Back,
        /// <summary>
        /// An alias of Close; both have the value 0.
        /// </summary>
        X = Close
    }
}
