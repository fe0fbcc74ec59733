/*
 * Plain text as a formatted string in the default style of form values.
 */
using Xamarin.Forms;

namespace Common.Extensions
{
	public static class FormattedStringExtensions
	{
		public static FormattedString GetDefaultValueFormattedString(this string text)
		{
			return new FormattedString { Spans = { new Span { Text = text, TextColor = Color.Gray } } };
		}
	}
}
