/*
 * Formats an Instructor as "LastName FirstName MidName", and Replace collapses the double space an
 * empty part leaves, so "Last", "", "Mid" becomes "Last Mid"; a non-Instructor uses Return's
 * default "".
 */
using System;
using System.Globalization;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
namespace Dorleria.IA_Testing.Converters
{
    internal class InspectorNameConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Instructor).Return(x => x.LastName + " " + x.FirstName + " " + x.MidName, "").Replace("  ", " ");
        }
    }
}
