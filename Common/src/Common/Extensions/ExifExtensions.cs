/*
 * Turns a JPEG's EXIF dates and orientation into name/value pairs, or builds fallback date pairs
 * from the current time when there is no EXIF data. Every EXIF date string passes through ToUTC, which
 * normalizes it to the shared date format.
 */
using System.Collections.Generic;
using System.Globalization;
using Common.Utilities;
using ExifLib;

namespace Common.Extensions {
    public static class ExifExtensions {
        public static List<KeyValuePair<string, string>> ToKeyValuePairs(this JpegInfo jpegInfo) {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("DateTime", ToUTC(jpegInfo.DateTime)),
                new KeyValuePair<string, string>("DateTimeOriginal", ToUTC(jpegInfo.DateTimeOriginal)),
                new KeyValuePair<string, string>("Orientation", jpegInfo.Orientation.ToString())
            };
        }

        public static List<KeyValuePair<string, string>> GetDefaultExifInfo() {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("DateTime", System.DateTime.UtcNow.ToString(CalbedexUtil.CalbedexDateTimeFormat)),
                new KeyValuePair<string, string>("DateTimeOriginal", System.DateTime.UtcNow.ToString(CalbedexUtil.CalbedexDateTimeFormat))
            };
        }

        /// <summary>
        /// The parsed string is treated as local time and shifted to UTC. A null, empty or
        /// differently formatted date falls back to the current UTC time, so every returned value
        /// is in the shared format.
        /// </summary>
        private static string ToUTC(string date) {
            return System.DateTime.TryParseExact(date, CalbedexUtil.CalbedexDateTimeFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal, out var dateTime)
                ? dateTime.ToString(CalbedexUtil.CalbedexDateTimeFormat)
                : System.DateTime.UtcNow.ToString(CalbedexUtil.CalbedexDateTimeFormat);
        }
    }
}
