/*
 * Gives the number of a ticket's questions, leaving out archived ones, as text followed by a
 * space. A value that is not a Ticket goes to Return with null.
 */
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using System;
using System.Globalization;
using System.Linq;

namespace Dorleria.IA_Testing.Converters
{
    class QuestionsWithoutInArchiveCountConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Ticket).Return(x => x.GetQuestionsWithoutArchived().Count().ToString() + " ", null);
        }
    }
}
