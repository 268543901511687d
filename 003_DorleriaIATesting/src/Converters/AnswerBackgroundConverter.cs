/*
 * Colours an answer's background: the bound value is cast to bool, and the brush is green only
 * when the static ShowHigthlight switch is on and that value is true; otherwise it is transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
namespace Dorleria.IA_Testing.Converters
{
    [ValueConversion(typeof(int), typeof(Brush))]
    public class AnswerBackgroundConverter : IValueConverter
    {
        /// <summary>
        /// Static, so one toggle affects every binding that uses this converter.
        /// </summary>
        public static bool ShowHigthlight = false;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool correct = (bool)value;
            if (!ShowHigthlight)
                return Brushes.Transparent;
            if (correct)
                return Brushes.Green;
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
