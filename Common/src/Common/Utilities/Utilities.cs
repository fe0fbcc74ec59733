/*
 * Static helpers used across the app. They clean up strings for paths and URLs, open SQLite
 * databases in the cache or root folder, dispatch to the main thread and work around a UWP grid
 * issue. They also add small collection extensions, format localized relative dates and file
 * sizes, supply a list group header template and build an app info string. The date helpers
 * compare against DateTime.UtcNow, so they expect UTC input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using System.IO;
using System.Net.Http;
using Common.Caching;
using Common.DependencyServices;

namespace Common.Utilities
{
	public static class Utilities
	{
		public static string SanitizePath(this string path)
		{
			// Strips slash, equals, plus, minus and backslash, so "a/b+c-d" becomes "abcd"; null
			// gives null because ?. short-circuits the whole chain.
			return path?.Replace("/", "")?.Replace("=", "")?.Replace("+", "")?.Replace("-", "").Replace(@"\", "");
		}

		public static ExtendedSQLiteConnection GetDatabase(string fileName, bool isCache = false)
		{
			// Cache databases go under the platform cache folder, and all others go under the root
			// folder.
			var folder = isCache
				? DependencyServiceFactory.FileSystem.CacheFolderPath
				: DependencyServiceFactory.FileSystem.RootFolderPath;
			return new ExtendedSQLiteConnection(Path.Combine(folder, fileName), true);
		}

		public static string HTTPSify(this string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;

			// Anything already starting with https, in any case, is returned unchanged.
			if (url.ToLower().StartsWith("https"))
				return url;

			// Specific http hosts are rewritten to their https address form first. The generic
			// scheme swap must run last, or these patterns would no longer match.
			url = url.Replace(
				"http://com.sample.cache.s3.amazonaws.com/",
				"https://s3-eu-west-1.amazonaws.com/com.sample.cache/");
			url = url.Replace(
				"http://dev.sample.cache.s3.amazonaws.com/",
				"https://s3-eu-west-1.amazonaws.com/dev.sample.cache/");
			url = url.Replace(
				"http://dev.site-one.example/",
				"https://dev.site-two.example/");
			url = url.Replace("http://", "https://");
			return url;
		}

		public static bool IsLocalPath(string p)
		{
			return !IsValidUrl(p) && IsFile(p);
		}

		/// <summary>
		/// Only absolute URIs with the http or https scheme count as URLs.
		/// </summary>
		public static bool IsValidUrl(string url)
		{
			Uri urlObj;
			return Uri.TryCreate(url, UriKind.Absolute, out urlObj)
				   && (urlObj.Scheme == "http" || urlObj.Scheme == "https");
		}

		public static bool IsFile(string url)
		{
			try
			{
				Uri urlObj;
				// Uri.IsFile throws for relative URIs, so such input falls through to false.
				if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out urlObj))
					return urlObj.IsFile;
			}
			catch
			{
			}
			return false;
		}

		public static string RemoveFileProtocol(string s)
		{
			return s?.Replace("file://", "");
		}

		// Dispatches the action to the main thread only if the listed platforms contain Device.RuntimePlatform;
		// otherwise the action is run directly.
		public static void BeginInvokeOnMainThread(Action action, params string[] platforms)
		{
			// A null or non-matching platform list runs the action synchronously on the calling
			// thread.
			if (platforms?.ToList()?.Contains(Device.RuntimePlatform) == true)
				Device.BeginInvokeOnMainThread(action);
			else
				action();
		}

		public static void LowerChild(Grid grid, View child)
		{
			grid.LowerChild(child);

			// Dirty hack: Remove and re-add the top element because lowerchild didn't work in Xamarin.Forms UWP
			if (Device.RuntimePlatform == Device.UWP)
			{
				var topChild = grid.Children.Last();
				grid.Children.Remove(topChild);
				grid.Children.Add(topChild);
			}
		}

		/// <summary>
		/// Runs at once and enumerates source a single time; unlike LINQ operators, nothing is
		/// deferred.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T element in source) action(element);
		}

		public static void AddRange<T>(this Queue<T> source, IEnumerable<T> list)
		{
			foreach (T element in list) source.Enqueue(element);
		}

		public static Thickness Add(Thickness t1, Thickness t2)
		{
			return new Thickness(t1.Left + t2.Left, t1.Top + t2.Top, t1.Right + t2.Right, t1.Bottom + t2.Bottom);
		}

		public static bool LessThanOneMinutAgo(DateTime date)
		{
			// Future dates give negative seconds, so they also count as less than a minute ago.
			return (DateTime.UtcNow - date).TotalSeconds < 60;
		}

		public static string FormatDateDifference(DateTime date)
		{
			var now = DateTime.UtcNow;

			TimeSpan timeDifference = now - date;
			double secondsAgo = Math.Abs(timeDifference.TotalSeconds);

			// A date on the same UTC calendar day shows only the time; the yesterday test next
			// also uses the UTC date.
			if (date.Date == now.Date)
			{
				return date.ToShortTimeString();
			}
			else if (now.Date - date.Date == TimeSpan.FromDays(1))
			{
				return L.T("yesterday");
			}
			else if (secondsAgo <= (60 * 60 * 24 * 7))
			{
				// Within seven days either way, the culture's weekday name, such as "Monday", is
				// used as the translation key.
				return L.T(date.ToString("dddd"));
			}
			else
			{
				return date.ToShortDateString();
			}
		}

		public static string FormatDateDifferenceDetailed(DateTime date)
		{
			var now = DateTime.UtcNow;

			TimeSpan timeDifference = now - date;
			double secondsAgo = Math.Abs(timeDifference.TotalSeconds);

			// Also catches future dates, whose difference is negative.
			if (timeDifference.TotalSeconds <= 1)
			{
				return L.T("just updated");
			}
			else if (secondsAgo < 60)
			{
				return Language.TranslateNumber(timeDifference.Seconds, "one second ago", "{0} seconds ago");
			}
			else if (secondsAgo < 60 * 2)      // Less than 2 minutes ago
			{
				return Language.Translate("a minute ago");
			}
			else if (secondsAgo < 60 * 45)      // Less than 45 minutes ago
			{
				return string.Format(Language.Translate("{0} minutes ago"), timeDifference.Minutes);
			}
			else if (secondsAgo < 60 * 60 * 1.5)  // Less than 1.5 hours ago
			{
				return Language.Translate("an hour ago");
			}
			else if (secondsAgo < 60 * 60 * 24)   // Less than 1 day ago
			{
				// A date exactly 90 minutes ago fails the previous test and lands here, with Hours
				// = 1.
				return string.Format(Language.Translate("{0} hours ago"), timeDifference.Hours);
			}
			else if (secondsAgo < 60 * 60 * 24 * 2)   // Less than 2 days ago
			{
				return Language.Translate("yesterday");
			}
			else if (secondsAgo < 60 * 60 * 24 * 30)   // Less than 30 days ago
			{
				return string.Format(Language.Translate("{0} days ago"), timeDifference.Days);
			}
			else if (secondsAgo < 60 * 60 * 24 * 30 * 12)   // Less than 12 month ago
			{
				// Months are whole 30-day blocks, so 40 days ago gives "one month ago"; from 360
				// days on, the year branch divides by 365.
				return Language.TranslateNumber(Convert.ToInt32(Math.Floor(((double)timeDifference.Days) / 30)), "one month ago", "{0} months ago");
			}
			else
			{
				return Language.TranslateNumber(Math.Max(1, Convert.ToInt32(Math.Floor(((double)timeDifference.Days) / 365))), "one year ago", "{0} years ago");
			}
		}

		public static DataTemplate ListGroupHeaderTemplate
		{
			get
			{
				// A new template is built on each get. Each cell starts 1 high when the label has
				// no text yet, and 32 otherwise.
				var template = new DataTemplate(() =>
				{
					var label = new Label
					{
						TextColor = Color.Black,
						FontAttributes = FontAttributes.Bold,
						VerticalTextAlignment = TextAlignment.Center,
						HorizontalTextAlignment = TextAlignment.Start
					};
					var labelStack = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Padding = new Thickness(15, 0),
						BackgroundColor = CalbedexUtil.OnPlatform(Color.FromHex("#F2F2F2"), Color.FromHex("#DEDEDE"), Color.FromHex("#F2F2F2")),
						Children =
						{
							label
						}
					};
					// bind the Name property of the model to the Text property of the label
					label.SetBinding(Label.TextProperty, "Name");

					// to disable the group header on Android
					// when we don't have a group name
					label.PropertyChanged += LabelOnPropertyChanged;

					return new ViewCell
					{
						Height = label.Text == null ? 1 : 32,
						View = labelStack
					};
				});
				return template;
			}
		}

		static void LabelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName != Label.TextProperty.PropertyName)
				return;
			var label = sender as Label;
			var name = label.Text;
			// Relies on the tree built above, with the label inside the StackLayout inside the
			// ViewCell; a null name collapses the header to height 0.
			var cell = label.Parent.Parent as ViewCell;
			cell.Height = name == null ? 0 : 32;
		}

		public static string FormatFileSize(double bytes)
		{
			double suffixisedSize = bytes;
			string[] suffixes = {"B", "KB", "MB", "GB"};
			int i = 0;
			// Divides by 1024 while the value is above it, stopping at GB. 1536 gives "1.5 KB" and
			// 5,000,000 gives "4.77 MB", since G3 keeps three significant digits.
			while (suffixisedSize > 1024 && i < suffixes.Length - 1)
			{
				suffixisedSize /= 1024;
				i++;
			}
			return String.Format("{0:G3} {1}", suffixisedSize, suffixes[i]);
		}

		public static int? ZeroToNull(int? number)
		{
			// Only 0 becomes null; null and every other value pass through.
			if (number == 0)
				return null;
			return number;
		}

		public static string GetAppDetails()
		{
			// Produces two lines: the translated Version label with the app version, then Device
			// with the OS version and model.
			var deviceInfo = DependencyServiceFactory.AppUtils.GetOSVersion() + " " + DependencyServiceFactory.AppUtils.GetDeviceModel();
			string a = "";
			a += string.Format("{0}: {1}\n", L.T("Version"), VersionCheck.AppVersion);
			a += string.Format("{0}: {1}", L.T("Device"), deviceInfo);
			return a;
		}
	}
}
