// Stand-in for Android.Graphics and Android.Graphics.Drawables: bitmaps hold real pixels (decoded and encoded through StbImageSharp / StbImageWriteSharp), a canvas copies, scales and turns bitmaps and fills colours, and draws no shapes or text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Util;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public enum Format
	{
		Unknown = 0,
		Rgba8888 = 1,
	}

	public struct Color
	{
		readonly int argb;

		public Color(int argb) { this.argb = argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF); }

		public byte A => (byte)(argb >> 24);
		public byte R => (byte)(argb >> 16);
		public byte G => (byte)(argb >> 8);
		public byte B => (byte)argb;
		public int ToArgb() => argb;

		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Gray => new Color(0x88, 0x88, 0x88);
		public static Color Red => new Color(255, 0, 0);
		public static Color Transparent => new Color(0);

		public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

		/// <summary>#RRGGBB or #AARRGGBB, as Android parses a colour.</summary>
		public static Color ParseColor(string colorString)
		{
			// Only the # forms are read, while Android also accepts colour names such as red or
			// blue. A non-hex digit throws FormatException from Convert, not
			// IllegalArgumentException.
			if (colorString == null || colorString.Length < 2 || colorString[0] != '#')
				throw new Java.Lang.IllegalArgumentException("Unknown color " + colorString);
			var value = Convert.ToUInt32(colorString.Substring(1), 16);
			if (colorString.Length == 7)
				value |= 0xFF000000;
			else if (colorString.Length != 9)
				throw new Java.Lang.IllegalArgumentException("Unknown color " + colorString);
			return new Color(unchecked((int)value));
		}

		public static implicit operator int(Color color) => color.argb;
		public static bool operator ==(Color a, Color b) => a.argb == b.argb;
		public static bool operator !=(Color a, Color b) => a.argb != b.argb;
		public override bool Equals(object obj) => obj is Color c && c.argb == argb;
		public override int GetHashCode() => argb;
		public override string ToString() => "#" + ((uint)argb).ToString("X8");
	}

	/// <summary>An image of ARGB pixels.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		internal readonly int[] Pixels;

		Bitmap(int width, int height, int[] pixels)
		{
			Width = width;
			Height = height;
			Pixels = pixels ?? new int[width * height];
		}

		public int Width { get; }
		public int Height { get; }
		public int ByteCount => Width * Height * 4;
		public bool IsRecycled { get; private set; }

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, null);
		public static Bitmap CreateBitmap(DisplayMetrics display, int width, int height, Config config) => new Bitmap(width, height, null);

		/// <summary>A part of source, turned by the quarter turns that the matrix holds.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var part = new Bitmap(width, height, null);
			for (int row = 0; row < height; row++)
				Array.Copy(source.Pixels, (y + row) * source.Width + x, part.Pixels, row * width, width);
			// Only the matrix's rotation is used, rounded to quarter turns, where Android applies
			// the whole matrix. Its scale, its translation, any other angle and filter are
			// ignored. For example, -90 degrees gives (-1 % 4 + 4) % 4 = 3 clockwise turns, and 44
			// degrees gives none.
			var turns = (((int)Math.Round((m?.Degrees ?? 0) / 90f)) % 4 + 4) % 4;
			for (int i = 0; i < turns; i++)
				part = part.TurnClockwise();
			return part;
		}

		Bitmap TurnClockwise()
		{
			var turned = new Bitmap(Height, Width, null);
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					turned.Pixels[x * Height + (Height - 1 - y)] = Pixels[y * Width + x];
			return turned;
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var scaled = new Bitmap(dstWidth, dstHeight, null);
			for (int y = 0; y < dstHeight; y++)
			{
				// Scaling is always nearest-neighbour, since filter is ignored, whereas Android
				// smooths the result when it is true. Each target pixel takes the source pixel
				// under its centre, so scaling 4 wide to 2, x = 0 reads source column (int)(0.5 ×
				// 4 / 2) = 1.
				var sy = Math.Min(src.Height - 1, (int)((y + 0.5) * src.Height / dstHeight));
				for (int x = 0; x < dstWidth; x++)
					scaled.Pixels[y * dstWidth + x] = src.Pixels[sy * src.Width + Math.Min(src.Width - 1, (int)((x + 0.5) * src.Width / dstWidth))];
			}
			return scaled;
		}

		/// <summary>
		/// Config and isMutable are ignored, so the copy is always a fresh mutable ARGB array,
		/// where Android can hand back an immutable bitmap.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, (int[])Pixels.Clone());

		internal byte[] ToRgba()
		{
			var rgba = new byte[Pixels.Length * 4];
			for (int i = 0; i < Pixels.Length; i++)
			{
				var p = Pixels[i];
				rgba[i * 4] = (byte)(p >> 16);
				rgba[i * 4 + 1] = (byte)(p >> 8);
				rgba[i * 4 + 2] = (byte)p;
				rgba[i * 4 + 3] = (byte)(p >> 24);
			}
			return rgba;
		}

		internal static Bitmap FromRgba(int width, int height, byte[] rgba)
		{
			var bitmap = new Bitmap(width, height, null);
			bitmap.SetRgba(rgba);
			return bitmap;
		}

		void SetRgba(byte[] rgba)
		{
			for (int i = 0; i < Pixels.Length; i++)
				Pixels[i] = rgba[i * 4 + 3] << 24 | rgba[i * 4] << 16 | rgba[i * 4 + 1] << 8 | rgba[i * 4 + 2];
		}

		public void CopyPixelsToBuffer(Java.Nio.ByteBuffer dst) => dst.Put(ToRgba());

		public void CopyPixelsFromBuffer(Java.Nio.ByteBuffer src)
		{
			var rgba = new byte[ByteCount];
			src.Get(rgba);
			SetRgba(rgba);
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var writer = new ImageWriter();
			if (format == CompressFormat.Png)
				writer.WritePng(ToRgba(), Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			else
			{
				var rgb = new byte[Pixels.Length * 3];
				for (int i = 0; i < Pixels.Length; i++)
				{
					rgb[i * 3] = (byte)(Pixels[i] >> 16);
					rgb[i * 3 + 1] = (byte)(Pixels[i] >> 8);
					rgb[i * 3 + 2] = (byte)Pixels[i];
				}
				writer.WriteJpg(rgb, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
			}
			return true;
		}

		/// <summary>
		/// This only sets the flag, and the pixels stay readable and drawable. Android frees them
		/// and throws if the bitmap is used again.
		/// </summary>
		public void Recycle() => IsRecycled = true;

		public sealed class Config : Java.Lang.Object
		{
			Config() { }
			public static Config Argb8888 { get; } = new Config();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			CompressFormat() { }
			public static CompressFormat Jpeg { get; } = new CompressFormat();
			public static CompressFormat Png { get; } = new CompressFormat();
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeStream(new MemoryStream(data, offset, length), null, null);
		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.Run(() => DecodeByteArray(data, offset, length));
		public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? DecodeStream(File.OpenRead(pathName), null, null) : null;
		public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

		/// <summary>Null when the data is no image; with InJustDecodeBounds only the size is read.</summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			using (stream)
			{
				try
				{
					if (opts?.InJustDecodeBounds == true)
					{
						var info = ImageInfo.FromStream(stream);
						// On unreadable data the Out sizes keep their old values, where Android
						// sets OutWidth and OutHeight to -1 when decoding fails.
						if (info == null)
							return null;
						opts.OutWidth = info.Value.Width;
						opts.OutHeight = info.Value.Height;
						return null;
					}
					var image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
					var bitmap = Bitmap.FromRgba(image.Width, image.Height, image.Data);
					// InSampleSize divides the size exactly, where Android rounds it down to a
					// power of two. With 3, a 900 × 600 image comes out 300 × 200 here but 450 ×
					// 300 on Android. InPremultiplied is never read.
					var sample = Math.Max(1, opts?.InSampleSize ?? 1);
					if (sample > 1)
						bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, bitmap.Width / sample), Math.Max(1, bitmap.Height / sample), false);
					if (opts != null)
					{
						opts.OutWidth = bitmap.Width;
						opts.OutHeight = bitmap.Height;
					}
					return bitmap;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public bool InPremultiplied { get; set; } = true;
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}
	}

	/// <summary>
	/// Draws into a bitmap: colours and bitmaps (scaled and moved, turned and clipped by the
	/// canvas's matrix and clip); shapes, paths and text draw nothing.
	/// </summary>
	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap bitmap;
		readonly Stack<(float[] m, Rect clip)> saved = new Stack<(float[], Rect)>();
		float[] m = { 1, 0, 0, 0, 1, 0 };
		Rect clip;

		public Canvas(Bitmap bitmap)
		{
			this.bitmap = bitmap;
			clip = new Rect(0, 0, bitmap.Width, bitmap.Height);
		}

		public int Width => bitmap.Width;
		public int Height => bitmap.Height;

		public int Save()
		{
			saved.Push(((float[])m.Clone(), new Rect(clip)));
			return saved.Count;
		}

		public void Restore()
		{
			if (saved.Count == 0)
				throw new Java.Lang.IllegalStateException("Underflow in restore");
			(m, clip) = saved.Pop();
		}

		public void RestoreToCount(int saveCount)
		{
			while (saved.Count >= saveCount && saved.Count > 0)
				Restore();
		}

		public void Translate(float dx, float dy) => Concat(1, 0, dx, 0, 1, dy);

		public void Rotate(float degrees, float px, float py)
		{
			Translate(px, py);
			Rotate(degrees);
			Translate(-px, -py);
		}

		public void Rotate(float degrees)
		{
			var r = degrees * Math.PI / 180;
			float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
			Concat(c, -s, 0, s, c, 0);
		}

		void Concat(float a, float b, float c, float d, float e, float f)
		{
			m = new[]
			{
				m[0] * a + m[1] * d, m[0] * b + m[1] * e, m[0] * c + m[1] * f + m[2],
				m[3] * a + m[4] * d, m[3] * b + m[4] * e, m[3] * c + m[4] * f + m[5],
			};
		}

		public bool ClipRect(Rect rect)
		{
			// The rectangle is taken in bitmap pixels as given, while Android first maps it
			// through the current matrix. After Translate or Rotate the two therefore clip
			// different areas.
			clip = new Rect(Math.Max(clip.Left, rect.Left), Math.Max(clip.Top, rect.Top), Math.Min(clip.Right, rect.Right), Math.Min(clip.Bottom, rect.Bottom));
			return !clip.IsEmpty;
		}

		/// <summary>
		/// The path is ignored and the clip is left unchanged, where Android intersects the clip
		/// with the path.
		/// </summary>
		public bool ClipPath(Path path) => true;

		public void DrawColor(Color color)
		{
			for (int y = Math.Max(0, clip.Top); y < Math.Min(Height, clip.Bottom); y++)
				for (int x = Math.Max(0, clip.Left); x < Math.Min(Width, clip.Right); x++)
					bitmap.Pixels[y * Width + x] = color.ToArgb();
		}

		public void DrawBitmap(Bitmap source, float left, float top, Paint paint) => DrawBitmap(source, null, new RectF(left, top, left + source.Width, top + source.Height), paint);

		public void DrawBitmap(Bitmap source, Rect src, Rect dst, Paint paint) => DrawBitmap(source, src, new RectF(dst.Left, dst.Top, dst.Right, dst.Bottom), paint);

		public void DrawBitmap(Bitmap source, Rect src, RectF dst, Paint paint)
		{
			// The paint is never read, so its alpha and colour filter have no effect. Each pixel
			// takes the nearest source pixel with no filtering.
			src = src ?? new Rect(0, 0, source.Width, source.Height);
			var det = m[0] * m[4] - m[1] * m[3];
			if (det == 0 || dst.Width() <= 0 || dst.Height() <= 0)
				return;
			for (int y = Math.Max(0, clip.Top); y < Math.Min(Height, clip.Bottom); y++)
			{
				for (int x = Math.Max(0, clip.Left); x < Math.Min(Width, clip.Right); x++)
				{
					// The pixel centre taken back through the matrix into the destination rectangle.
					float px = x + 0.5f - m[2], py = y + 0.5f - m[5];
					var lx = (m[4] * px - m[1] * py) / det;
					var ly = (m[0] * py - m[3] * px) / det;
					if (lx < dst.Left || lx >= dst.Right || ly < dst.Top || ly >= dst.Bottom)
						continue;
					var sx = src.Left + (int)((lx - dst.Left) * src.Width() / dst.Width());
					var sy = src.Top + (int)((ly - dst.Top) * src.Height() / dst.Height());
					if (sx < 0 || sy < 0 || sx >= source.Width || sy >= source.Height)
						continue;
					var pixel = source.Pixels[sy * source.Width + sx];
					var alpha = (pixel >> 24) & 0xFF;
					if (alpha == 255)
						bitmap.Pixels[y * Width + x] = pixel;
					else if (alpha > 0)
						bitmap.Pixels[y * Width + x] = Blend(pixel, bitmap.Pixels[y * Width + x], alpha);
				}
			}
		}

		static int Blend(int over, int under, int alpha)
		{
			int Mix(int shift) => (((over >> shift) & 0xFF) * alpha + ((under >> shift) & 0xFF) * (255 - alpha)) / 255;
			var a = alpha + (((under >> 24) & 0xFF) * (255 - alpha)) / 255;
			return a << 24 | Mix(16) << 16 | Mix(8) << 8 | Mix(0);
		}

		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawRect(Rect r, Paint paint) { }
		public void DrawOval(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawPath(Path path, Paint paint) { }
	}

	public class Paint : Java.Lang.Object
	{
		public bool AntiAlias { get; set; }
		public bool Dither { get; set; }
		public Color Color { get; set; } = Color.Black;
		public float StrokeWidth { get; set; }
		public Cap StrokeCap { get; set; }
		public Join StrokeJoin { get; set; }
		public float TextSize { get; set; } = 12;
		public Style PaintStyle { get; private set; }

		public void SetStyle(Style style) => PaintStyle = style;
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }

		/// <summary>Bounds of the text as if each character took 0.55 of the text size.</summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, -(int)TextSize, (int)Math.Ceiling((end - start) * TextSize * 0.55f), 0);

		public sealed class Style : Java.Lang.Object
		{
			Style() { }
			public static Style Fill { get; } = new Style();
			public static Style Stroke { get; } = new Style();
		}

		public sealed class Cap : Java.Lang.Object
		{
			Cap() { }
			public static Cap Round { get; } = new Cap();
		}

		public sealed class Join : Java.Lang.Object
		{
			Join() { }
			public static Join Round { get; } = new Join();
		}
	}

	public class Path : Java.Lang.Object
	{
		public void Reset() { }
		public void MoveTo(float x, float y) { }
		public void LineTo(float x, float y) { }
		public void QuadTo(float x1, float y1, float x2, float y2) { }
		public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { }
		public void Close() { }

		public sealed class Direction : Java.Lang.Object
		{
			Direction() { }
			public static Direction Cw { get; } = new Direction();
		}
	}

	/// <summary>
	/// An affine matrix (x' = m0 x + m1 y + m2, y' = m3 x + m4 y + m5) that maps rectangles; it
	/// also keeps the rotation set on it, which is what a bitmap drawn through it uses.
	/// </summary>
	public class Matrix : Java.Lang.Object
	{
		float[] m = { 1, 0, 0, 0, 1, 0 };

		internal float Degrees { get; private set; }

		public bool PreRotate(float degrees)
		{
			Degrees += degrees;
			m = Multiply(m, Rotation(degrees));
			return true;
		}

		public bool PostRotate(float degrees)
		{
			Degrees += degrees;
			m = Multiply(Rotation(degrees), m);
			return true;
		}

		public bool PostScale(float sx, float sy)
		{
			m = Multiply(new[] { sx, 0, 0, 0, sy, 0 }, m);
			return true;
		}

		public bool PostTranslate(float dx, float dy)
		{
			m = Multiply(new[] { 1, 0, dx, 0, 1, dy }, m);
			return true;
		}

		public bool Invert(Matrix inverse)
		{
			var det = m[0] * m[4] - m[1] * m[3];
			if (det == 0)
				return false;
			inverse.m = new[]
			{
				m[4] / det, -m[1] / det, (m[1] * m[5] - m[4] * m[2]) / det,
				-m[3] / det, m[0] / det, (m[3] * m[2] - m[0] * m[5]) / det,
			};
			inverse.Degrees = -Degrees;
			return true;
		}

		/// <summary>Sets the rectangle to the bounds of its mapped corners; true when it maps to a rectangle.</summary>
		public bool MapRect(RectF rect)
		{
			var xs = new[] { rect.Left, rect.Right, rect.Left, rect.Right };
			var ys = new[] { rect.Top, rect.Top, rect.Bottom, rect.Bottom };
			var mx = xs.Select((x, i) => m[0] * x + m[1] * ys[i] + m[2]).ToArray();
			var my = xs.Select((x, i) => m[3] * x + m[4] * ys[i] + m[5]).ToArray();
			rect.Left = mx.Min();
			rect.Right = mx.Max();
			rect.Top = my.Min();
			rect.Bottom = my.Max();
			return Math.Abs(m[1] * m[3]) < 1e-6f || Math.Abs(m[0] * m[4]) < 1e-6f;
		}

		static float[] Rotation(float degrees)
		{
			var c = (float)Math.Cos(degrees * Math.PI / 180);
			var s = (float)Math.Sin(degrees * Math.PI / 180);
			return new[] { c, -s, 0, s, c, 0 };
		}

		static float[] Multiply(float[] a, float[] b) => new[]
		{
			a[0] * b[0] + a[1] * b[3], a[0] * b[1] + a[1] * b[4], a[0] * b[2] + a[1] * b[5] + a[2],
			a[3] * b[0] + a[4] * b[3], a[3] * b[1] + a[4] * b[4], a[3] * b[2] + a[4] * b[5] + a[5],
		};
	}

	public class Point : Java.Lang.Object
	{
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
		public void Set(int x, int y) { X = x; Y = y; }
	}

	public sealed class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
		public Rect(Rect r) => Set(r.Left, r.Top, r.Right, r.Bottom);

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
		public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;

		public void Set(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}

	public class RectF : Java.Lang.Object
	{
		public RectF(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
	}

	public class Region : Java.Lang.Object
	{
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			Mode() { }
			public static Mode SrcIn { get; } = new Mode();
			public static Mode SrcAtop { get; } = new Mode();
		}
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
		{
			Color = color;
			Mode = mode;
		}

		public Color Color { get; }
		public PorterDuff.Mode Mode { get; }
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface(string family, TypefaceStyle style)
		{
			Family = family;
			Style = style;
		}

		public string Family { get; }
		public TypefaceStyle Style { get; }

		public static Typeface Default { get; } = new Typeface(null, TypefaceStyle.Normal);
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family, style);
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; } = new Rect();
		public ColorFilter ColorFilter { get; private set; }
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;

		public virtual Drawable Mutate() => this;
		public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
		public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
		public void InvalidateSelf() { }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap.Width;
		public override int IntrinsicHeight => Bitmap.Height;
	}

	/// <summary>A shape: its fill colour and stroke are kept.</summary>
	public class GradientDrawable : Drawable
	{
		public Color Color { get; private set; }
		public int StrokeWidth { get; private set; }
		public Color StrokeColor { get; private set; }

		public void SetColor(Color argb) => Color = argb;

		public void SetStroke(int width, Color color)
		{
			StrokeWidth = width;
			StrokeColor = color;
		}

		public override Drawable Mutate() => (GradientDrawable)MemberwiseClone();
	}

	/// <summary>A selector: its states are not read.</summary>
	public class StateListDrawable : Drawable
	{
	}
}

namespace Android.Opengl
{
	public class GLSurfaceView : Android.Views.SurfaceView
	{
		public GLSurfaceView(Android.Content.Context context) : base(context) { }
	}

	/// <summary>There is no GL context: uploads do nothing.</summary>
	public static class GLUtils
	{
		public static void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border) { }
	}
}
