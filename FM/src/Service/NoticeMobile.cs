/*
 * A notice with a title, a body and a timestamp.
 */
using System;

namespace FM.Service
{
	public class NoticeMobile
	{
		public string Title { get; set; }
		public string Body { get; set; }
		public DateTime Timestamp { get; set; }
	}
}
