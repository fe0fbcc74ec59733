/*
 * Maps a bound string to true when it holds any non-whitespace character.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Converters
{
	public class StringNonEmptyConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, empty and whitespace-only strings all give false, and a non-string value
			// throws on the cast.
			return !string.IsNullOrWhiteSpace ((string)value);
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
