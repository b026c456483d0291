/*
 * Maps a bool to one of two configured values of type T for bindings, and maps a value back to
 * true only when it equals TrueObject.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelbeRen.Converters
{
    class BooleanToObjectConverter<T> : IValueConverter
    {
        public T FalseObject { get; set; }
        public T TrueObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires value to be a boxed bool; anything else throws.
            return (bool)value ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            T comparison = (T)value;
            // Any value not equal to TrueObject, FalseObject included, converts back to false.
            return comparison.Equals(TrueObject);
        }
    }
}
