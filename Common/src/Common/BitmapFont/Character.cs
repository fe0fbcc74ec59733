/*
 * Describes one glyph of a bitmap font: its source rectangle on a texture page, its drawing offset
 * and its horizontal advance. Int2 holds an integer X/Y pair.
 */
using System.Drawing;

namespace Common.BitmapFont
{
	public struct Int2
	{
		public int X;
		public int Y;

		public Int2(int x = 0, int y = 0)
		{
			X = x;
			Y = y;
		}
	}

	public struct Character
	{
		public int Channel { get; set; }
		public Rectangle Bounds { get; set; }
		public Int2 Offset { get; set; }
		public char Char { get; set; }
		public int TexturePage { get; set; }
		public int XAdvance { get; set; }

		public override string ToString()
		{
			return Char.ToString();
		}
	}
}
