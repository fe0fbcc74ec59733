/*
 * Toolbar item that pages keep a reference to, e.g. to place it left with SetIsLeftBarButton.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedToolbarItem : ToolbarItem
	{
	}
}
