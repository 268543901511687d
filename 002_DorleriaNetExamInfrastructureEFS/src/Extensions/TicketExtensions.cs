/*
 * Returns a ticket's questions whose IsArchive is false, sorted by OriginalNum ascending. The
 * result is lazy, so the filter runs again on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;

public static class TicketExtensions
{
    public static IEnumerable<Question> GetQuestionsWithoutArchived(this Ticket ticket)
    {
        return ticket.Questions.Where(x => !x.IsArchive).OrderBy(x => x.OriginalNum);
    }
}
