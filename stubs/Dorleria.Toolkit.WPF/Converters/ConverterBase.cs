// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): the base of the
// program's value converters.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dorleria.Toolkit.WPF.Converters
{
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Converters are one-way unless they say otherwise.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }
    }
}
