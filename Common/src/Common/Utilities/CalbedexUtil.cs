/*
 * App-wide helpers: the brand colours, the date format of settings and EXIF dates, the app rater,
 * error reporting, search matching, number and e-mail checks, date formatting, a value per platform
 * and the page on top. An error report is handed on to ReportErrorFunction, which the app sets;
 * until then it only goes to the debug output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Utilities
{
	public static class CalbedexUtil
	{
		#region Colours

		/// <summary>Red, green and blue of the brand green, with alpha left for the caller to add.</summary>
		public const uint CalbedexGreenUint = 0x5BA53B;
		public const uint InfoColorUint = 0x2A7AB8;

		public static readonly Color CalbedexGreenColor = Color.FromUint(0xFF000000 | CalbedexGreenUint);
		public static readonly Color CalbedexDarkGreenColor = Color.FromHex("#3E7A26");
		public static readonly Color CalbedexLightGreenColor = Color.FromHex("#A9D494");
		public static readonly Color CalbedexBlueColor = Color.FromUint(0xFF000000 | InfoColorUint);
		public static readonly Color CalbedexBackgroundColor = Color.FromHex("#F2F2F2");
		public static readonly Color LightGray = Color.FromHex("#EEEEEE");
		public static readonly Color LighterGray = Color.FromHex("#F7F7F7");

		#endregion

		/// <summary>The EXIF date format, also used for dates kept in the settings.</summary>
		public const string CalbedexDateTimeFormat = "yyyy:MM:dd HH:mm:ss";

		public static AppRater AppRater { get; set; }

		#region Errors

		public static Action<string> ReportErrorFunction { get; set; }

		public static void ReportError(string error)
		{
			Debug.WriteLine(error);
			ReportErrorFunction?.Invoke(error);
		}

		/// <summary>Reports the exception with the details given, one a line, in front of it.</summary>
		public static void ReportError(this Exception e, params string[] details)
		{
			var lines = (details ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToList();
			lines.Add(e?.ToString());
			ReportError(string.Join("\n", lines));
		}

		/// <summary>Reports the exception of a faulted task; given to ContinueWith with OnlyOnFaulted.</summary>
		public static void ReportError(Task task)
		{
			if (task?.Exception != null)
			{
				ReportError(task.Exception);
			}
		}

		#endregion

		/// <summary>
		/// True when every word of the search occurs in one of the fields, ignoring case; an empty
		/// search matches everything. "main 2" matches the fields "Main building" and "Floor 2".
		/// </summary>
		public static bool ContainsWords(this string search, params string[] fields)
		{
			var words = search?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
			return words.All(word => fields.Any(field => field != null
				&& CultureInfo.CurrentCulture.CompareInfo.IndexOf(field, word, CompareOptions.IgnoreCase) >= 0));
		}

		public static string Join(string separator, IEnumerable<string> values)
		{
			return string.Join(separator, values);
		}

		/// <summary>Whole numbers of any length, with an optional minus sign.</summary>
		public static bool IsInteger(string value)
		{
			return value != null && Regex.IsMatch(value, @"^-?\d+$");
		}

		/// <summary>Reads a decimal number written with either a comma or a point; null when it is none.</summary>
		public static double? ParseDouble(string value)
		{
			if (double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
			{
				return result;
			}
			return null;
		}

		public static bool IsValidEmailAddress(string email)
		{
			return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
		}

		/// <summary>The date in the short form of the current culture, with the time when asked; "" for none.</summary>
		public static string FormatDate(DateTime? date, bool showTime)
		{
			if (date == null)
			{
				return "";
			}
			return showTime ? date.Value.ToString("g") : date.Value.ToString("d");
		}

		public static T OnPlatform<T>(T iOS, T android, T other)
		{
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					return iOS;
				case Device.Android:
					return android;
				default:
					return other;
			}
		}

		/// <summary>The page the user sees: the top modal page, or the main page, inside its navigation and tabs.</summary>
		public static Page GetCurrentPage()
		{
			var page = Application.Current?.MainPage;
			page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
			while (true)
			{
				if (page is NavigationPage navigationPage)
				{
					page = navigationPage.CurrentPage;
				}
				else if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null)
				{
					page = tabbedPage.CurrentPage;
				}
				else
				{
					return page;
				}
			}
		}
	}
}
