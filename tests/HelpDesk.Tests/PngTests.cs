/*
 * Builds a minimal PNG in memory from the signature, IHDR, a zlib-compressed IDAT and IEND. It
 * decodes the file with Png.read into a GLImageDecoder and checks the size, the pixel format and
 * the unfiltered RGB bytes.
 */
using System.IO;
using System.IO.Compression;
using SharpPNG;
using Xunit;

namespace HelpDesk.Tests
{
	public class PngTests
	{
		static void Chunk(BinaryWriter w, string type, byte[] data)
		{
			// The chunk length goes first as four big-endian bytes, as the PNG format requires.
			w.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
			w.Write(System.Text.Encoding.ASCII.GetBytes(type));
			w.Write(data);
			w.Write(new byte[4]); // CRC, not checked
		}

		[Fact]
		public void FilteredRgbRowsDecodeToPackedPixels()
		{
			// 2x3 RGB rows filtered Sub, Up and Paeth (the last picks the left, then the upper neighbour).
			var filtered = new byte[] { 1, 10, 20, 30, 30, 30, 30, 2, 5, 5, 5, 5, 5, 5, 4, 85, 85, 85, 5, 5, 5 };
			var zlib = new MemoryStream();
			// leaveOpen true keeps zlib usable after the ZLibStream is disposed, and disposing
			// flushes the compressed data into it.
			using (var z = new ZLibStream(zlib, CompressionLevel.Optimal, true))
				z.Write(filtered);
			var file = new MemoryStream();
			var w = new BinaryWriter(file);
			w.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(w, "IHDR", new byte[] { 0, 0, 0, 2, 0, 0, 0, 3, 8, (byte)ColorType.RGB, 0, 0, 0 });
			Chunk(w, "IDAT", zlib.ToArray());
			Chunk(w, "IEND", new byte[0]);
			// The stream is rewound so the reader starts at the signature.
			file.Position = 0;

			var decoder = new GLImageDecoder();
			var png = new Png();
			png.read(file, decoder);

			Assert.Equal((2, 3), (png.ihdr.width, png.ihdr.height));
			Assert.Equal(GLImageDecoder.PixelFormat.Rgb, decoder.Format);
			Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60, 15, 25, 35, 45, 55, 65, 100, 110, 120, 105, 115, 125 }, decoder.Buffer);
		}
	}
}
