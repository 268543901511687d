using System;
using System.Globalization;
using Dorleria.Toolkit.WPF.Converters;

namespace Dorleria.IA_Testing.Converters
{
    /// <summary>
    /// Shows a flag the database keeps as 0 or 1, such as Instructor.SavePassword, as a check box
    /// state, and stores the state back as 0 or 1.
    /// </summary>
    internal class IntToBoolConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int flag && flag != 0;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? 1 : 0;
        }
    }
}
