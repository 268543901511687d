/*
 * Copies the bound answers into a new list, so the source keeps its order, and sorts that list by
 * OrdinalNumber ascending. A null value gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Converters;
using Dorleria.NetExam.Infrastructure.Common.Data;

namespace Dorleria.IA_Testing.Converters
{
    class SortedAnswerListConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var answers = new List<Answer>((IEnumerable<Answer>)value ?? Array.Empty<Answer>());
            // For example, ordinal numbers 3, 1, 2 come out as 1, 2, 3.
            answers.Sort((x, y) => x.OrdinalNumber - y.OrdinalNumber);
            return answers;
        }
    }
}
