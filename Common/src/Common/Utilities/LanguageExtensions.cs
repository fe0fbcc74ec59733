/*
 * The translation of a text written after it: "Cancel".T(). UT() marks a text that is not in the
 * translation table yet and gives it back as it is.
 */
namespace Common.Utilities
{
	public static class LanguageExtensions
	{
		public static string T(this string key)
		{
			return Language.Translate(key);
		}

		public static string UT(this string text)
		{
			return text;
		}
	}
}
