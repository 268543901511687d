/*
 * Maps between a ticket category and a transport category pack by matching Name in two static
 * collections. Each direction returns the first match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorleria.Toolkit.WPF.Converters;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.IA_Testing.Converters
{
    class TicketCategoryToTransportCategoryPackConverter : ConverterBase
    {
        private static readonly IEnumerable<TransportCategoryPack> s_transportCategoryPacks;
        private static readonly IEnumerable<TicketCategory> s_ticketCategories;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of the wrong type compares against a null name, so it matches only a pack
            // whose Name is null.
            return s_transportCategoryPacks.FirstOrDefault(pack => pack.Name == (value as TicketCategory)?.Name);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return s_ticketCategories.FirstOrDefault(ticketCategory => ticketCategory.Name == (value as TransportCategoryPack)?.Name);
        }
    }
}
