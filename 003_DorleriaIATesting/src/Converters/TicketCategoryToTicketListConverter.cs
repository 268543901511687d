/*
 * Turns a bound ticket category into the tickets the current instructor may see, or a catalog
 * group into a ticket list from the injected catalogizer.
 */
using System;
using System.Globalization;
using System.Linq;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

namespace Dorleria.IA_Testing.Converters
{
    class TicketCategoryToTicketListConverter : ConverterBase
    {
        private readonly ICatalogizer m_catalogizer;

        public TicketCategoryToTicketListConverter(ICatalogizer catalogizer)
        {
            m_catalogizer = catalogizer;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TicketCategory category)
            {
                // A ticket is kept when it is not archived, its IsReadOnly equals the parameter
                // (true when the parameter is not a bool), and it belongs to the signed-in
                // instructor or to none.
                return category.With(x => x.Tickets).Return(x => x.Where(t => !t.IsArchive
                    && t.IsReadOnly == (parameter as bool?).GetValueOrDefault(true)
                    && (t.InstructorsId == ClientContext.CurrentInstructorId || t.InstructorsId == null)), null);
            }
            // A group's list is returned as the un-awaited task from GetTicketListAsync. Any other
            // value gives null.
            return value is CatalogGroup group ? m_catalogizer.GetTicketListAsync(group.StableId) : null;
        }
    }
}
