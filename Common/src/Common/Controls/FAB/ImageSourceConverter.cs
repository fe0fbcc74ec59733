/*
 * Turns strings into Xamarin.Forms image sources, using a URI source for absolute non-file URIs
 * and a file source for everything else.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Controls.FAB
{
    public class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(CultureInfo culture, object value)
        {
            if (value == null)
                return null;

            var s = value as string;
            if (s != null)
            {
                Uri uri;
                // An absolute http address becomes a URI source, while a relative name such as
                // icons/add.png or any file-scheme URI goes to FromFile unchanged.
                if (Uri.TryCreate(s, UriKind.Absolute, out uri) && uri.Scheme != "file")
                    return ImageSource.FromUri(uri);
                return ImageSource.FromFile(s);
            }

            // Reached only for non-null values that are not strings.
            throw new InvalidOperationException(string.Format("Conversion failed: \"{0}\" into {1}", value, typeof(ImageSource)));
        }
    }
}
