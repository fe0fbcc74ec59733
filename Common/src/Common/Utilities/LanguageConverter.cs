/*
 * Gives the translation of the converter parameter to XAML: {Binding Converter={StaticResource
 * Lang}, ConverterParameter=Search}. With no parameter, the bound value is translated.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Utilities
{
	public class LanguageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return L.T((parameter ?? value)?.ToString());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
