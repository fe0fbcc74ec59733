/*
 * Reads a PNG stream and hands its rows to an IPngImageOutput. The chunks are read in order: IHDR
 * fills ihdr, PLTE fills palette (RGB triples), the IDAT chunks are joined and inflated (zlib), and
 * IEND ends the file; other chunks are skipped. Then start is called, each row is unfiltered and
 * handed to writeLine top to bottom as [filter byte, row bytes] with offset 1, and finish is called.
 * Interlaced images are not read.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SharpPNG
{
    public class Png
    {
        public class IHDR
        {
            public int width;
            public int height;
            public int bitdepth;
            public ColorType colortype;
            public int interlace;
        }

        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public IHDR ihdr;
        public byte[] palette;

        public void read(Stream stream, IPngImageOutput output)
        {
            var head = ReadBytes(stream, 8);
            for (int i = 0; i < signature.Length; i++)
                if (head[i] != signature[i])
                    throw new Exception("Not a PNG file");

            var idat = new MemoryStream();
            while (true)
            {
                var lengthBytes = ReadBytes(stream, 8);
                int length = ReadInt(lengthBytes, 0);
                string type = Encoding.ASCII.GetString(lengthBytes, 4, 4);
                var data = ReadBytes(stream, length);
                ReadBytes(stream, 4); // CRC
                if (type == "IHDR")
                    ihdr = new IHDR
                    {
                        width = ReadInt(data, 0),
                        height = ReadInt(data, 4),
                        bitdepth = data[8],
                        colortype = (ColorType)data[9],
                        interlace = data[12]
                    };
                else if (type == "PLTE")
                    palette = data;
                else if (type == "IDAT")
                    idat.Write(data, 0, data.Length);
                else if (type == "IEND")
                    break;
            }
            if (ihdr == null)
                throw new Exception("PNG file has no header");
            if (ihdr.interlace != 0)
                throw new NotSupportedException("Interlaced PNG files are not supported");

            int channels = ihdr.colortype == ColorType.GRAY_ALPHA ? 2 : ihdr.colortype == ColorType.RGB ? 3 : ihdr.colortype == ColorType.RGB_ALPHA ? 4 : 1;
            int bitsPerPixel = channels * ihdr.bitdepth;
            int rowBytes = (ihdr.width * bitsPerPixel + 7) / 8;
            // Filters look back one whole pixel, or one byte below 8 bits per pixel.
            int pixelBytes = Math.Max(1, bitsPerPixel / 8);

            output.start(this);
            idat.Position = 2; // zlib header; DeflateStream reads the raw deflate data after it
            using (var inflater = new DeflateStream(idat, CompressionMode.Decompress))
            {
                var previous = new byte[rowBytes + 1];
                var row = new byte[rowBytes + 1];
                for (int y = 0; y < ihdr.height; y++)
                {
                    int read = 0;
                    while (read < row.Length)
                    {
                        int n = inflater.Read(row, read, row.Length - read);
                        if (n == 0)
                            throw new EndOfStreamException("PNG image data ends early");
                        read += n;
                    }
                    Unfilter(row, previous, pixelBytes);
                    output.writeLine(row, 1);
                    var swap = previous;
                    previous = row;
                    row = swap;
                }
            }
            output.finish();
        }

        /// <summary>
        /// Undoes the row's filter (row[0]: 0 none, 1 sub, 2 up, 3 average, 4 Paeth) in place, from
        /// the already unfiltered previous row.
        /// </summary>
        static void Unfilter(byte[] row, byte[] previous, int pixelBytes)
        {
            byte filter = row[0];
            for (int i = 1; i < row.Length; i++)
            {
                int a = i > pixelBytes ? row[i - pixelBytes] : 0;
                int b = previous[i];
                int c = i > pixelBytes ? previous[i - pixelBytes] : 0;
                int predictor;
                switch (filter)
                {
                    case 0:
                        predictor = 0;
                        break;
                    case 1:
                        predictor = a;
                        break;
                    case 2:
                        predictor = b;
                        break;
                    case 3:
                        predictor = (a + b) / 2;
                        break;
                    case 4:
                        int p = a + b - c;
                        int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        predictor = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default:
                        throw new Exception("Unknown PNG filter type " + filter);
                }
                row[i] = (byte)(row[i] + predictor);
            }
        }

        static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException("PNG file ends early");
                read += n;
            }
            return buffer;
        }

        static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}
