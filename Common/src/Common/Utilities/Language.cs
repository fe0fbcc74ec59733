/*
 * The translation table. A language file is XML, <Language><Text Key="English text">translation</Text>
 * ...</Language>; it comes from the server as a string, and can be saved under the root folder and
 * loaded from there at the next start. Until a table is loaded, every text is given back as it is.
 * Keys that a loaded table lacks are given back as they are too, and collected in UntranslatedKeys.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.DependencyServices;

namespace Common.Utilities
{
	public static class Language
	{
		static Dictionary<string, string> table;
		static readonly HashSet<string> untranslatedKeys = new HashSet<string>();

		public static IEnumerable<string> UntranslatedKeys
		{
			get
			{
				lock (untranslatedKeys)
				{
					return untranslatedKeys.ToList();
				}
			}
		}

		/// <summary>
		/// Gives the translation of key, or defaultText (the key itself when that is null) when there
		/// is none.
		/// </summary>
		public static string Translate(this string key, string defaultText = null)
		{
			var current = table;
			if (string.IsNullOrEmpty(key) || current == null)
			{
				return defaultText ?? key;
			}
			if (current.TryGetValue(key, out var text) && !string.IsNullOrEmpty(text))
			{
				return text;
			}
			lock (untranslatedKeys)
			{
				untranslatedKeys.Add(key);
			}
			return defaultText ?? key;
		}

		/// <summary>
		/// Chooses the singular text for 1 and the plural text, formatted with the number, for any
		/// other number: 3 with "1 ticket" and "{0} tickets" gives "3 tickets".
		/// </summary>
		public static string TranslateNumber(this int number, string singular, string plural)
		{
			return number == 1
				? string.Format(Translate(singular), number)
				: string.Format(Translate(plural), number);
		}

		/// <summary>Makes the texts of a language file the table; empty content leaves it as it is.</summary>
		public static void LoadFromString(string language, string content)
		{
			if (string.IsNullOrWhiteSpace(content))
			{
				return;
			}
			var texts = new Dictionary<string, string>();
			foreach (var element in XElement.Parse(content).Elements("Text"))
			{
				var key = (string)element.Attribute("Key");
				if (key != null)
				{
					texts[key] = element.Value;
				}
			}
			table = texts;
			lock (untranslatedKeys)
			{
				untranslatedKeys.Clear();
			}
		}

		public static void SaveLanguageFile(string language, string content)
		{
			if (string.IsNullOrWhiteSpace(content))
			{
				return;
			}
			DependencyServiceFactory.FileSystem.WriteAllText(GetLanguageFilePath(language), content);
		}

		/// <summary>Loads the saved language file, if there is one; returns whether it was loaded.</summary>
		public static bool TryLoadFromSavedLanguageFile(string language)
		{
			var path = GetLanguageFilePath(language);
			if (!DependencyServiceFactory.FileSystem.FileExists(path))
			{
				return false;
			}
			LoadFromString(language, DependencyServiceFactory.FileSystem.ReadAllText(path));
			return true;
		}

		static string GetLanguageFilePath(string language)
		{
			return Path.Combine(DependencyServiceFactory.FileSystem.RootFolderPath, "Language_" + language + ".xml");
		}
	}
}
