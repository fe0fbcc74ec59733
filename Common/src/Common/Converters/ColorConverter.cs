/*
 * Converts a packed uint colour bound from a view model into a Xamarin.Forms Color for display.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Converters
{
	public class ColorConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast throws unless the bound value is a boxed uint; an int or a null
			// value fails here.
			return UIntToColor((uint)value);
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}

		public static Color UIntToColor(uint color)
		{
			// Bits 16–23 give red, 8–15 green and 0–7 blue, and the top byte is dropped, so
			// 0xFF336699 becomes RGB 0x33, 0x66, 0x99.
			byte r = (byte)(color >> 16);
			byte g = (byte)(color >> 8);
			byte b = (byte)color;
			return Color.FromRgb(r, g, b);
		}
	}
}
