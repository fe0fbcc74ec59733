/*
 * Decodes PNG scanlines into one tightly packed pixel buffer. start must be called first with the
 * parsed header. It picks Format from the colour type, sizes Buffer as width × height × channels
 * and resets the write position. writeLine is then called once per row and appends that row at
 * lineOffset, so rows must arrive top to bottom. Palette rows become RGB triples looked up in
 * png.palette, and sub-byte depths are unpacked through Expand. finish does nothing.
 */
using System;

namespace SharpPNG
{
    public class GLImageDecoder : IPngImageOutput
    {
        /// <summary>
        /// Set in start from the colour type; palette images report Rgb because writeLine stores
        /// the looked-up colours, not the indices.
        /// </summary>
        public PixelFormat Format;
        public byte[] Buffer;
        Png png;
        /// <summary>
        /// Next write position in Buffer; every writeLine advances it, so successive rows land back
        /// to back.
        /// </summary>
        int lineOffset;
        int lineCount;
        /// <summary>
        /// Scratch row holding one palette index per pixel; it is allocated only when the bit depth
        /// is not 8.
        /// </summary>
        byte[] expandBuffer;

        public enum PixelFormat
        {
            DepthComponent = 0x1902,
            Alpha = 0x1906,
            Rgb = 0x1907,
            Rgba = 0x1908,
            Luminance = 0x1909,
            LuminanceAlpha = 0x190A,
        }

        public void start(Png png)
        {
            this.png = png;
            // Pixel count, multiplied below by bytes per pixel; for example, a 10×4 RGB_ALPHA
            // image gives 40 × 4 = 160 bytes.
            int size = png.ihdr.width * png.ihdr.height;

            switch(png.ihdr.colortype)
            {
                case ColorType.GRAY:
                    Format = PixelFormat.Luminance;
                    break;
                case ColorType.GRAY_ALPHA:
                    Format = PixelFormat.LuminanceAlpha;
                    size *= 2;
                    break;
                case ColorType.RGB:
                case ColorType.PALETTE:
                    Format = PixelFormat.Rgb;
                    size *= 3;
                    break;
                case ColorType.RGB_ALPHA:
                    Format = PixelFormat.Rgba;
                    size *= 4;
                    break;
            }

            Buffer = new byte[size];
            lineOffset = lineCount = 0;

            if (png.ihdr.bitdepth != 8)
                expandBuffer = new byte[png.ihdr.width];
        }

        /// <summary>
        /// Unpacks each source byte into 8 / bpp output bytes, highest bits first, stopping after
        /// one row of width samples and shifting each value left by shiftup; for bpp 2 the mask is
        /// 0xff &gt;&gt; 6 = 3, so byte 0xE4 yields 3, 2, 1, 0, and depths other than 1, 2 and 4 throw.
        /// </summary>
        void Expand(byte[] src, int srcoffset, byte[] dst, ref int dstoffset, int bpp, int shiftup = 0)
        {
            if (bpp == 1 || bpp == 2 || bpp == 4)
            {
                int mask = 0xff >> 8 - bpp;
                int end = dstoffset + png.ihdr.width;
                for (int i = srcoffset; i < src.Length; i++)
                {
                    int bit = src[i];
                    for (int cur = 8; cur > 0 && dstoffset < end; cur -= bpp)
                    {
                        dst[dstoffset++] = (byte)(((bit >> (8 - bpp)) & mask) << shiftup);
                        bit <<= bpp;
                    }
                }
            }
            else
            {
                throw new Exception("Unsupported");
            }
        }

        public void writeLine(byte[] data, int offset)
        {
            switch (png.ihdr.colortype)
            {
                case ColorType.PALETTE:
                    if (png.ihdr.bitdepth != 8)
                    {
                        int eoffset = 0;
                        Expand(data, offset, expandBuffer, ref eoffset, png.ihdr.bitdepth);
                        data = expandBuffer;
                        offset = 0;
                    }
                    // After any expansion the row must hold exactly one index per pixel, otherwise
                    // decoding stops with an exception.
                    if (data.Length - offset != png.ihdr.width)
                        throw new Exception("Wrong size of image data");
                    for (int i = offset; i < data.Length; i++)
                    {
                        // Each index selects three consecutive palette bytes; for example, index 5
                        // reads palette[15], [16] and [17].
                        Buffer[lineOffset++] = png.palette[data[i] * 3];
                        Buffer[lineOffset++] = png.palette[data[i] * 3 + 1];
                        Buffer[lineOffset++] = png.palette[data[i] * 3 + 2];
                    }
                    break;
                case ColorType.GRAY:
                case ColorType.RGB:
                case ColorType.GRAY_ALPHA:
                case ColorType.RGB_ALPHA:
                    if (png.ihdr.bitdepth == 8)
                    {
                        // At depth 8 a row must be exactly Buffer.Length / height bytes, the size
                        // of one packed output row.
                        if (data.Length - offset != Buffer.Length / png.ihdr.height)
                            throw new Exception("Wrong size of image data");
                        System.Buffer.BlockCopy(data, offset, Buffer, lineOffset, data.Length - offset);
                        lineOffset += (data.Length - offset);
                    }
                    else
                    {
                        // Shifting by 8 − depth moves samples to the top of the byte; for example,
                        // a 4-bit 0xF becomes 0xF0.
                        Expand(data, offset, Buffer, ref lineOffset, png.ihdr.bitdepth, 8 - png.ihdr.bitdepth);
                    }
                    break;
            }
            lineCount++;
        }

        public void finish()
        {
        }
    }
}
