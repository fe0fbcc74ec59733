/*
 * Identifies one texture page of a bitmap font by numeric id and image file path.
 */
using System.IO;

namespace Common.BitmapFont
{
	public struct Page
	{
		public string FileName { get; set; }

		public int Id { get; set; }

		public Page(int id, string fileName)
		{
			FileName = fileName;
			Id = id;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", Id, Path.GetFileName(FileName));
		}
	}
}
