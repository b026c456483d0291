/*
 * Turns a bound URL string into a UriImageSource with caching turned off, so the image is loaded
 * again instead of being served from the cache. A value that is not a string throws, and
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelbeRen.Converters
{
    public class NoCacheConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
            {
                throw new InvalidOperationException("Target must be a url string");
            }
            // The Uri constructor throws on a relative or malformed string.
            return new UriImageSource
            {
                Uri = new Uri((string)value),
                CachingEnabled = false,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
