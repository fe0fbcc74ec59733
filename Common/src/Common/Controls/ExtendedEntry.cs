/*
 * Entry whose cursor the platform puts at the end of the text when it gains focus.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedEntry : Entry
	{
	}
}
