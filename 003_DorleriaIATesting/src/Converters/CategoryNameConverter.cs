/*
 * Converts between ticket or transport categories and their display names through one
 * CategoryMapper, which the static constructor resolves from ObjectFactory once per type and every
 * instance shares.
 */
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.WPF.Converters;
using System;
using System.Globalization;
namespace Dorleria.IA_Testing.Converters
{
    internal class CategoryNameConverter : ConverterBase
    {
        private static readonly CategoryMapper s_mapper;

        public CategoryNameConverter()
        {
        }

        static CategoryNameConverter()
        {
            s_mapper = ObjectFactory.Resolve<CategoryMapper>();
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TicketCategory padded = value as TicketCategory;
            // An empty string yields null and a TicketCategory goes to the TicketCategory
            // overload; anything else is cast with as to TransportCategoryPack, which gives null
            // for other types.
            return value switch
            {
                "" => null,
                TicketCategory _ => s_mapper.GetCategoryName(padded),
                _ => s_mapper.GetCategoryName(value as TransportCategoryPack),
            };
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse direction: the edited text is looked up as a category name.
            return s_mapper.GetCategoryByName(value as string);
        }
    }
}
