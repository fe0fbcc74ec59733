/*
 * Describes one binary buffer inside one of several files and reads it into arrays. Get builds a
 * DataSet from an XML element that names the buffer's format, its file and byte offset, and its
 * entry count. The read methods each open the file again, seek to Offset, check that enough bytes
 * remain, and decode entries according to Format. Size and the length checks use the same
 * bytes-per-entry rules, so a new format must be added to both the switch and the read methods.
 */
using Common.DependencyServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Common.BimEngine
{
	public class DataSet
	{
		public String File;
		public int Offset, Count;
		public String Format;

		/// <summary>
		/// Returns null when geonode has no child called name; a requiredformat of null accepts any
		/// format.
		/// </summary>
		public static DataSet Get(List<string> files, XElement geonode, string name, string requiredformat)
		{
			var bufferelem = geonode.Element(name);
			if (bufferelem == null)
				return null;
			string format = bufferelem.Attribute("format").Value;
			if (requiredformat != null && format != requiredformat)
				throw new Exception("Invalid buffer format for " + name + ": " + format + ", expected " + requiredformat);
			var offsetText = bufferelem.Attribute("offset").Value;
			// The offset attribute is either "offset" or "fileIndex:offset": "2:128" selects
			// files[2] at byte 128, while "64" selects files[0] at byte 64.
			int offsetSeparator = offsetText.IndexOf(':');

			int fileIndex = offsetSeparator < 0 ? 0 : int.Parse(offsetText.Substring(0, offsetSeparator));
			if (fileIndex < 0 || fileIndex >= files.Count)
				throw new Exception("Invalid file index for " + name + ": " + fileIndex);
			int offset = offsetSeparator < 0 ? int.Parse(offsetText) : int.Parse(offsetText.Substring(offsetSeparator + 1));
			int count = int.Parse(bufferelem.Attribute("entries").Value);
			if (offset < 0 || count < 0)
				throw new Exception("Invalid buffer range for " + name + ": offset " + offset + ", entries " + count);

			return new DataSet
			{
				File = files[fileIndex],
				Offset = offset,
				Format = format,
				Count = count
			};
		}

		/// <summary>
		/// Throws unless bytes fit between Offset and the end of the stream; with a length of 100
		/// and Offset 90, a request for 20 bytes fails because only 10 remain.
		/// </summary>
		private void CheckAvailable(Stream stream, long bytes)
		{
			if (bytes < 0 || bytes > stream.Length - Offset)
				throw new EndOfStreamException("Buffer exceeds length of file " + File);
		}

		/// <summary>
		/// Returns the buffer's raw bytes without decoding them, sized by Size, so an unknown
		/// format throws before anything is read.
		/// </summary>
		public byte[] Load()
		{
			using (Stream stream = DependencyServiceFactory.FileSystem.OpenStreamRead(File))
			{
				int size = Size;
				CheckAvailable(stream, size);
				stream.Seek(Offset, SeekOrigin.Begin);
				var result = new byte[size];
				stream.Read(result, 0, result.Length);
				return result;
			}
		}
		/// <summary>
		/// Accepts only "1u16", one unsigned 16-bit value per entry, and throws for any other
		/// format.
		/// </summary>
		public ushort[] ReadUShortIndices()
		{
			ushort[] result;
			using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(File))
			{
				stream.Seek(Offset, SeekOrigin.Begin);
				using (var binreader = new BinaryReader(stream))
				{
					if (Format == "1u16")
					{
						// The length is widened to long before multiplying, so a large Count
						// cannot wrap to a small or negative byte total.
						CheckAvailable(stream, (long)Count * 2);
						result = new ushort[Count];
						for (int i = 0; i < Count; i++)
							result[i] = binreader.ReadUInt16();
					}
					else
						throw new Exception("Unrecognized format for ushort index buffer: " + Format);
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts one signed 16-bit value per entry ("1i16") or four per entry ("4i16", "4in16").
		/// </summary>
		public short[] ReadShortIndices()
		{
			short[] result;
			using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(File))
			{
				stream.Seek(Offset, SeekOrigin.Begin);
				using (var binreader = new BinaryReader(stream))
				{
					if (Format == "1i16")
					{
						CheckAvailable(stream, (long)Count * 2);
						result = new short[Count];
						for (int i = 0; i < Count; i++)
							result[i] = binreader.ReadInt16();
					}
					else if (Format == "4i16" || Format == "4in16")
					{
						// Each four-component entry is 8 bytes, so Count 3 gives 12 shorts read
						// from 24 bytes, in entry order.
						CheckAvailable(stream, (long)Count * 8);
						result = new short[Count * 4];
						for (int i = 0; i < Count * 4; i++)
							result[i] = binreader.ReadInt16();
					}
					else
						throw new Exception("Unrecognized format for short index buffer: " + Format);
				}
			}
			return result;
		}

		/// <summary>
		/// Byte length of the buffer: 8 bytes per entry for four 16-bit values, 2 for one 16-bit
		/// value, and 4 for one 32-bit value, so Count 10 in "4i16" gives 80. The checked multiply
		/// throws an OverflowException rather than returning a wrapped size.
		/// </summary>
		public int Size
		{
			get
			{
				switch (Format)
				{
					case "4in16":
					case "4i16":
						return checked(Count * 8);
					case "1u16":
					case "1i16":
						return checked(Count * 2);
					case "1u32":
					case "1i32":
						return checked(Count * 4);
					default:
						throw new Exception("Unknown buffer format " + Format);
				}
			}
		}

		/// <summary>
		/// Widens one-component 16-bit or 32-bit indices to int; four-component formats are
		/// rejected here.
		/// </summary>
		public int[] ReadIndices()
		{
			using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(File))
			{
				stream.Seek(Offset, SeekOrigin.Begin);
				using (var binreader = new BinaryReader(stream))
				{
					int[] indices;
					if (Format == "1i32" || Format == "1u32")
					{
						CheckAvailable(stream, (long)Count * 4);
						indices = new int[Count];
						for (int i = 0; i < Count; i++)
							indices[i] = binreader.ReadInt32();
					}
					else if (Format == "1i16")
					{
						CheckAvailable(stream, (long)Count * 2);
						indices = new int[Count];
						// Signed 16-bit values are sign-extended, so the bit pattern 0xFFFF
						// becomes -1 here but 65535 in the "1u16" branch below.
						for (int i = 0; i < Count; i++)
							indices[i] = binreader.ReadInt16();
					}
					else if (Format == "1u16")
					{
						CheckAvailable(stream, (long)Count * 2);
						indices = new int[Count];
						for (int i = 0; i < Count; i++)
							indices[i] = binreader.ReadUInt16();
					}
					else
						throw new Exception("Unrecognized format for index buffer: " + Format);
					return indices;
				}
			}
		}
	}
}
