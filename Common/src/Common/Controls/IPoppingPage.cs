using System;

namespace Common.Controls
{
	/// <summary>
	/// Allows for finalizing the contentpage on iOS and the ContextPage on Android when you wish to pop the page from the App class
	/// </summary>
	[Obsolete("Use ExtendedContentPage instead. Override Dispose() in order to achieve same behaviour as IPopping page. ExtendedContentPage also has a Popped event which is useful when detaching event handlers when page is cancelled or back button is pressed.")]
    public interface IPoppingPage
    {
        void DisposePage();
    }
}
