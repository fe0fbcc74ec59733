/*
 * Frame whose shadow, with HasShadow, the platform draws on every platform.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedFrame : Frame
	{
	}
}
