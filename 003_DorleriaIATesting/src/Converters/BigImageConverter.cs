/*
 * Picks the large picture of an Image entity: its BigImage, or the converter parameter when
 * BigImage is null; the parameter is also passed as Return's second, default argument.
 */
using System;
using System.Globalization;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
namespace Dorleria.IA_Testing.Converters
{
    internal class BigImageConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Image).Return(x => x.BigImage ?? parameter, parameter);
        }
    }
}
