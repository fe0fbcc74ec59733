/*
 * Holds a notice with title, body and timestamp; Time shows the timestamp as day/month/two-digit
 * year and 24-hour time.
 */
using System;

namespace HelpDesk.Models
{
    public class Notice
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Time
        {
            get
            {
                return this.TimeStamp.ToString("dd/MM/yy H:mm");
            }
        }
    }
}
