// Stand-in for the ExifLib package: a JPEG's EXIF dates and orientation, read by MetadataExtractor.
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
	public enum ExifOrientation
	{
		Undefined = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 3,
		BottomLeft = 4,
		LeftTop = 5,
		RightTop = 6,
		RightBottom = 7,
		LeftBottom = 8
	}

	public class JpegInfo
	{
		public string DateTime;
		public string DateTimeOriginal;
		public ExifOrientation Orientation;
	}

	public static class ExifReader
	{
		// Data that is no JPEG, or has no EXIF, gives an empty JpegInfo.
		public static JpegInfo ReadJpeg(Stream stream)
		{
			var info = new JpegInfo();
			try
			{
				var directories = JpegMetadataReader.ReadMetadata(stream);
				var ifd0 = directories.OfType<ExifIfd0Directory>().FirstOrDefault();
				var subIfd = directories.OfType<ExifSubIfdDirectory>().FirstOrDefault();
				info.DateTime = ifd0?.GetString(ExifDirectoryBase.TagDateTime);
				info.DateTimeOriginal = subIfd?.GetString(ExifDirectoryBase.TagDateTimeOriginal);
				if (ifd0 != null && ifd0.TryGetInt32(ExifDirectoryBase.TagOrientation, out var orientation))
					info.Orientation = (ExifOrientation)orientation;
			}
			catch (ImageProcessingException)
			{
			}
			return info;
		}
	}
}
