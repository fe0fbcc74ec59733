/*
 * A bitmap font as BitmapFontLoader reads it from a text font description: metrics, texture pages,
 * glyphs and kerning pairs, all in font pixels. MeasureFont gives the size a text takes, the width
 * of its widest line and a line height per line.
 */
using System;
using System.Collections.Generic;

namespace Common.BitmapFont
{
	public class BitmapFont
	{
		public string FamilyName { get; set; }
		public int FontSize { get; set; }
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public string Charset { get; set; }
		public bool Unicode { get; set; }
		public int StretchedHeight { get; set; }
		public bool Smoothed { get; set; }
		public int SuperSampling { get; set; }
		public Padding Padding { get; set; }
		public Int2 Spacing { get; set; }
		public int OutlineSize { get; set; }
		public int LineHeight { get; set; }
		public int BaseHeight { get; set; }
		public Int2 TextureSize { get; set; }
		public bool Packed { get; set; }
		public int AlphaChannel { get; set; }
		public int RedChannel { get; set; }
		public int GreenChannel { get; set; }
		public int BlueChannel { get; set; }
		public Page[] Pages { get; set; }
		public IDictionary<char, Character> Characters { get; set; }
		public IDictionary<Kerning, int> Kernings { get; set; }

		public int GetKerning(char previous, char current)
		{
			return Kernings.TryGetValue(new Kerning(previous, current, 0), out var amount) ? amount : 0;
		}

		public string NormalizeLineBreaks(string text)
		{
			return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
		}

		/// <summary>Kerned the way TextRenderer.AddText lays the text out; unknown characters take no room.</summary>
		public Int2 MeasureFont(string text)
		{
			int width = 0, lineWidth = 0, lines = 1;
			char last = ' ';
			foreach (char c in NormalizeLineBreaks(text))
			{
				if (c == '\n')
				{
					lines++;
					lineWidth = 0;
				}
				else if (Characters.TryGetValue(c, out var character))
				{
					lineWidth += GetKerning(last, c) + character.XAdvance;
					width = Math.Max(width, lineWidth);
					last = c;
				}
			}
			return new Int2(width, lines * LineHeight);
		}
	}
}
