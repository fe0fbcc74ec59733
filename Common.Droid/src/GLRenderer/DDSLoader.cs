/*
 * Reads the top mip level of a DDS file (a 2D or volume texture) through the app's file system.
 * Format tells the pixel layout: R8 for one 8-bit channel, given either by a DX10 header
 * (DXGI_FORMAT_R8_UNORM) or by a legacy 8-bit luminance, alpha or red-only pixel format; any other
 * layout is Unknown and its Data is left empty.
 */
using System;
using System.IO;
using System.Text;
using Common.DependencyServices;

namespace Common.Droid.GLRenderer
{
    public static class DDSLoader
    {
        public enum TextureFormat
        {
            Unknown,
            R8
        }

        public class TextureInfo
        {
            public int Width;
            public int Height;
            /// <summary>1 for a 2D texture.</summary>
            public int Depth;
            public TextureFormat Format;
            /// <summary>Width × Height × Depth bytes, rows of the first slice first.</summary>
            public byte[] Data;
        }

        const int DDSD_DEPTH = 0x800000;
        const int DDPF_ALPHA = 0x2, DDPF_FOURCC = 0x4, DDPF_RGB = 0x40, DDPF_LUMINANCE = 0x20000;
        const int DXGI_FORMAT_R8_UNORM = 61;

        public static TextureInfo LoadDDS(string filename)
        {
            using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(filename))
            using (var reader = new BinaryReader(stream))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "DDS ")
                    throw new InvalidDataException("Not a DDS file: " + filename);
                // DDS_HEADER: 31 little-endian uints.
                var header = new int[31];
                for (int i = 0; i < header.Length; i++)
                    header[i] = reader.ReadInt32();
                var info = new TextureInfo
                {
                    Height = header[2],
                    Width = header[3],
                    Depth = (header[1] & DDSD_DEPTH) != 0 ? header[5] : 1
                };
                // DDS_PIXELFORMAT starts at uint 18: size, flags, fourCC, bit count, R, G, B, A masks.
                int flags = header[19], fourCC = header[20], bitCount = header[21], rMask = header[22], gMask = header[23], bMask = header[24];
                if ((flags & DDPF_FOURCC) != 0)
                {
                    // A DX10 header (DXGI format, dimension, flags, array size, flags 2) follows.
                    if (fourCC == BitConverter.ToInt32(Encoding.ASCII.GetBytes("DX10"), 0) && reader.ReadInt32() == DXGI_FORMAT_R8_UNORM)
                    {
                        reader.ReadBytes(16);
                        info.Format = TextureFormat.R8;
                    }
                }
                else if (bitCount == 8 && ((flags & (DDPF_LUMINANCE | DDPF_ALPHA)) != 0 || (flags & DDPF_RGB) != 0 && gMask == 0 && bMask == 0 && rMask != 0))
                    info.Format = TextureFormat.R8;

                if (info.Format == TextureFormat.R8)
                    info.Data = reader.ReadBytes(info.Width * info.Height * info.Depth);
                return info;
            }
        }
    }
}
