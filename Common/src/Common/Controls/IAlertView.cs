using System;
namespace Common.Controls
{
	/// <summary>
	/// Allows for rendering an alert where a text can be input.
	/// </summary>
	[Obsolete("Use TextEntryPopup instead.")]
    public interface IAlertView
    {
        //implementation must call Finish of TextAlert when character have been typed or alert dismissed.
        void DisplayTextAlert(TextAlert reference);
    }
}
