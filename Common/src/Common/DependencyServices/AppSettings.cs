using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Common.Utilities;

namespace Common.DependencyServices
{
	public class AppSettings
	{
		static readonly object locker = new object ();
		const char ListSeparator = ';';

		public static string GetString (string key)
		{
			lock (locker) {
				return DependencyServiceFactory.AppSettings.GetString (key, "");
			}
		}

		public static bool GetBoolean (string key)
		{
			lock (locker) {
				return DependencyServiceFactory.AppSettings.GetBool (key, false);
			}
		}

		public static void SetBoolean (string key, bool? value)
		{
			lock (locker) {
				DependencyServiceFactory.AppSettings.SetBool (key, value ?? false);
			}
		}

		public static void SetString (string key, string value)
		{
			lock (locker) {
				DependencyServiceFactory.AppSettings.SetString (key, value);
			}
		}

		public static void SetList<T> (string key, List<T> value)
		{
			lock (locker) {
				string valueString = value == null ? "" : string.Join (ListSeparator.ToString(), value);
				DependencyServiceFactory.AppSettings.SetString (key, valueString);
			}
		}

		public static void SetInteger (string key, int? value)
		{
			lock (locker) {
				DependencyServiceFactory.AppSettings.SetInteger (key, value ?? 0);
			}
		}

		/// <summary>
		/// Sets an enum property using settings
		/// </summary>
		/// <param name="o">Object to load the property for.</param>
		/// <param name="property">Reference to the property.</param>
		/// <param name="key">Unique identifier for the setting.</param>
		public static void LoadEnum (object o, PropertyInfo property, string key)
		{
			var prop = GetString (key);
			if (!string.IsNullOrEmpty (prop)) {
				property.SetValue (o, Enum.Parse (property.PropertyType, prop, true));
			}
		}

		/// <summary>
		/// Sets an DateTime property using settings. If the value cannot be parsed
		/// with CalbedexUtil.CalbedexDateTimeFormat using TryParseExact, the method will
		/// attempt to parse the value with the TryParse method.
		/// </summary>
		/// <param name="o">Object to load the property for.</param>
		/// <param name="property">Reference to the property.</param>
		/// <param name="key">Unique identifier for the setting.</param>
		public static void LoadDateTime (object o, PropertyInfo property, string key)
		{
			var prop = GetString (key);
			try {
				DateTime date;
				if (DateTime.TryParseExact (prop, CalbedexUtil.CalbedexDateTimeFormat,
					System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.None, out date) ||
					DateTime.TryParse (prop, out date)) {
					property.SetValue (o, date);
				}
			} catch (Exception e) {
				CalbedexUtil.ReportError (e, new string[] { prop });
			}
		}

		/// <summary>
		/// Sets an list property using settings.
		/// </summary>
		/// <typeparam name="T">The list item type.</typeparam>
		/// <param name="o">Object to load the property for.</param>
		/// <param name="property">Reference to the property.</param>
		/// <param name="key">Unique identifier for the setting.</param>
		public static void LoadList<T> (object o, PropertyInfo property, string key, Func<string, T> converter)
		{
			var prop = GetString (key);
			if (!string.IsNullOrEmpty (prop)) {
				List<T> list = prop.Split (new char[] { ListSeparator }).Select (converter).ToList ();
				property.SetValue (o, list);
			}
		}
	}
}
