/*
 * Orders strings case-insensitively and compares digit runs as numbers, so "item2" sorts before
 * "item10".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Common.Utilities
{
	public class NaturalStringComparer : IComparer<string>
	{
		/// <summary>
		/// Splits at each boundary between digit and non-digit characters: "a10b" becomes "a",
		/// "10", "b".
		/// </summary>
		static readonly Regex _re = new Regex("(?<=\\D)(?=\\d)|(?<=\\d)(?=\\D)", RegexOptions.IgnoreCase);

		private static int PartCompare(string x, string y)
		{
			int a;
			int b;
			if (int.TryParse(x, out a) && int.TryParse(y, out b))
				return a.CompareTo(b);
			else
				return x.CompareTo(y);
		}

		public int Compare(string x, string y)
		{
			x = x.ToLower(); // some platforms compare case-sensitively
			y = y.ToLower();

			// When one string is a prefix of the other, the shorter one comes first.
			if (String.Compare(x, 0, y, 0, Math.Min(x.Length, y.Length)) == 0)
			{
				if (x.Length == y.Length)
					return 0;
				else if (x.Length >= y.Length)
					return 1;
				else
					// x.Length < y.Length
					return -1;
			}
			string[] xs = _re.Split(x);
			string[] ys = _re.Split(y);
			int i = 0;
			while (true)
			{
				// Running out of parts with no difference puts the one with fewer parts first.
				if (i > xs.Length - 1 || i > ys.Length - 1)
					return xs.Length.CompareTo(ys.Length);
				int diff = PartCompare(xs[i], ys[i]);
				if (diff != 0)
					return diff;
				i++;
			}
		}
	}
}
