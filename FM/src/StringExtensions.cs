/*
 * Trims text and strips surrogate pairs whose high surrogate is D83C or D83D, as well as U+FFFD;
 * null passes through unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace FM
{
	public static class StringExtensions
	{
		public static string Clean(this string input)
		{
            if (input == null) return input;
            return RemoveEmojis(input).Trim();
		}

        private static string RemoveEmojis(string input)
        {
            return Regex.Replace(input?.Trim(), @"\uD83D[\uDC00-\uDFFF]|\uD83C[\uDC00-\uDFFF]|\uFFFD", "");
        }
	}
}
