/*
 * Short name for the translation of a text: L.T("Cancel"), or L.T(key, English text) for a text
 * known under a key of its own.
 */
namespace Common.Utilities
{
	public static class L
	{
		public static string T(string key, string defaultText = null)
		{
			return Language.Translate(key, defaultText);
		}
	}
}
