/*
 * Looks up a category hint by building the key "Category." + Name + ".Hint" from a
 * TransportCategoryPack, so a pack named B reads "Category.B.Hint"; null is Return's default
 * argument.
 */
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
using System;
using System.Globalization;
namespace Dorleria.IA_Testing.Converters
{
    internal class CategoryHintFetcher : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TransportCategoryPack).Return(x => Language.Instance.Get("Category." + x.Name + ".Hint"), null);
        }
    }
}
