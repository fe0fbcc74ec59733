/*
 * Data shapes for a structured report. Report holds header fields and an ordered list of group
 * items implementing IReportGroupItem: column pairs, headers, entries with lines and attachments,
 * and location images. Only ReportColumn and ReportLine compute anything, and both do it from line
 * text length.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Controls;
using Common.Utilities;
using Common.DependencyServices;

namespace Common.Models
{
	public class Report
	{
		public string Number;
		public string Title;
		public uint? Color;
		public string FooterText;

		public List<IReportGroupItem> Groups;
	}

	public class ReportColumn : IReportGroupItem
	{
		public string Title;
		public List<ReportLine> ColumnA;
		public List<ReportLine> ColumnB;

		/// <summary>
		/// Horizontal is the default for columns, while ReportEntry defaults to Auto.
		/// </summary>
		public RowFormatting Formatting = RowFormatting.Horizontal;

		/// <summary>
		/// True as soon as any line in either column counts as long, so a single long value in
		/// ColumnB is enough.
		/// </summary>
		public bool ContainsLongTexts
		{
			get
			{
				if (ColumnA.Any(x => x.IsLongText)) return true;
				if (ColumnB.Any(x => x.IsLongText)) return true;
				return false;
			}
		}
	}

	public class ReportHeader : IReportGroupItem
    {
        public string Title;
    }

    public class ReportEntry : IReportGroupItem
    {
        public string Header2;
        public string Header1;
        public List<ReportLine> Lines;
        public List<ReportAttachment> Attachments;

        public RowFormatting Formatting = RowFormatting.Auto;

    }

    public class ReportLine
    {
        /// <summary>
        /// Color(0.35) is a mid-dark grey with equal red, green and blue.
        /// </summary>
        public Xamarin.Forms.Color TextColor { get; set; } = new Xamarin.Forms.Color(0.35);
        public bool IsLink { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// A line is long when Key or Value has more than 35 characters, so a 40-character value
        /// gives true. A null Key or Value compares as false and counts as short.
        /// </summary>
        public bool IsLongText => Key?.Length > 35 || Value?.Length > 35;


    }

    public class ReportLocation2D : IReportGroupItem
    {
        public string ImageCloseURL;
        public string ImageFarURL;
    }

    public class ReportLocation2D3D : IReportGroupItem
    {
        public string Image2DCloseURL;
        public string Image2DFarURL;
        public string Image3DURL;
    }

    public class ReportAttachment
    {
        public string Title;
        public string FileURL;
        public string ThumbnailURL;
        public string FileExtension;
    }
}
